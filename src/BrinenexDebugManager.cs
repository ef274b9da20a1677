/*
 * Unity component whose Start and Update hooks run without doing anything.
 */
using UnityEngine;

public class BrinenexDebugManager : MonoBehaviour
{
	void Start()
	{
		
	}

	void Update()
	{
		
	}
}
