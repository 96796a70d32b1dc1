using UnityEngine;


/// <summary>
/// Panel starts fully transparent; Escape anywhere on this screen exits the app.
/// </summary>
public class UI_EscapeQuitUI: MonoBehaviour
{
	UIPanel uiPanel;

	float time;
	bool show = false;
	void Awake()
	{
		uiPanel = GetComponent< UIPanel> ();
		uiPanel.alpha = 0;
	}

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(Input.GetKeyDown ( KeyCode.Escape))
		{
			ZyManager.CallAppExit();
			
		}
	}
}
