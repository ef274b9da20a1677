/*
 * Creates one instance of wordRectPrefab at start and attaches it under uGuiCanvas/Main.
 */
using UnityEngine;
using ToolSystem;

public class GameDebugManager : MonoBehaviour
{
    [SerializeField]
    GameObject wordRectPrefab;
    void Start()
    {
        Instantiate(wordRectPrefab).SetParent(GameObject.Find("uGuiCanvas/Main").gameObject, false);
    }

    void Update()
    {
        
    }
}
