using UnityEngine;

public class TxtHandler : MonoBehaviour
{
	public TextAsset textFile;
	public string[] dialogueLines;

	public static TxtHandler txt;

	void Awake()
	{
		if (txt != null)
		{
			// This removes only the component, not its GameObject.
			Destroy(this);
		}
		else
		{
			txt = this;
			DontDestroyOnLoad(this);
		}
	}


	// Use this for initialization
	void Start()
	{
		if (textFile != null)
		{
			// CRLF line breaks are made plain '\n' first, so no line keeps a '\r'.
			dialogueLines = (textFile.text.Replace("\r\n", "\n").Split('\n'));
		}
	}

	public string Dialogue(int txtLine)
	{
		// Line numbers are 1-based: line 1 reads element 0, and 0 throws.
		string line = dialogueLines[txtLine-1];
		Debug.Log(line);

		return line;
	}

}
