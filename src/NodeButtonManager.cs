/*
 * Drives one face or motion button. SetNodeNameAndLabel stores a code and a label. A click writes
 * the code into the shared FaceText or MotionText, then asks ModelManager to change the animation
 * to both texts joined.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class NodeButtonManager : MonoBehaviour
{
    [SerializeField]
    public string nodeName;

    Text face;
	Text motion;

	// Start is called before the first frame update
	void Start()
    {
        face = GameObject.Find("uGuiCanvas/GameObject/FaceText").GetComponent<Text>();
        motion = GameObject.Find("uGuiCanvas/GameObject/MotionText").GetComponent<Text>();
        GetComponent<Button>().onClick.AddListener(NodeButton_OnClick);
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void NodeButton_OnClick()
    {
        // Any code containing F counts as a face code, and all others count as motion codes. For
        // example, face F03 with motion M05 sends "F03M05".
        if (nodeName.IndexOf("F") >= 0)
        {
            face.text = nodeName;
        }
        else
        {
            motion.text = nodeName;
        }

        Project.Common.ModelManager.ChangeAnimation("", face.text + motion.text);

    }

    public void SetNodeNameAndLabel(string node, string label)
    {
        nodeName = node;
        transform.Find("Text").GetComponent<Text>().text = label;
    }

}
