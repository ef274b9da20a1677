/*
 * Always returns zero as the version code, without querying the platform.
 */
using UnityEngine;

public class AndroidVersion
{
    public static int GetVersionCode()
    {
        return -0;
    }
}
