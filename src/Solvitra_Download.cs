/*
 * Holds inspector-set references to a download screen's animator, gauge parts and progress text,
 * with no logic.
 */
using Project.Common;
using UnityEngine;
using UnityEngine.UI;

public class Solvitra_Download : MonoBehaviour
{
	[SerializeField]
	public Animator bg_animator;

	[SerializeField]
	public GameObject gage_start;

	[SerializeField]
	public RectTransform gage_bar;

	[SerializeField]
	public GameObject gage_end;

	[SerializeField]
	public Text downloading_text;
}
