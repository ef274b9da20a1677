/*
 * Every fixed step, FixedUpdate writes each entry's Pos into its Target's anchoredPosition, so any
 * other change to those positions is undone at the next fixed step.
 */
using UnityEngine;

[System.Serializable]
public class ChangeTransFromParamData
{
    public RectTransform Target;
    public Vector2 Pos;
    public Vector2 Size;
}

public class ChangeTransFromParam : MonoBehaviour
{
    [SerializeField] ChangeTransFromParamData[] _datas;

    void Start()
    {
    }

    void Update()
    {
    }

    void FixedUpdate()
    {
        if (gameObject == null) return;

        // 対象の位置を設定値で上書き
        for (int i = 0; i < _datas.Length; i++)
        {
            _datas[i].Target.anchoredPosition = _datas[i].Pos;
        }
    }
}
