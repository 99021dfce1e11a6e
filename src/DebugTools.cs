/*
 * Builds an in-game debug overlay. Awake destroys the object when debug is off or a persistent
 * copy already exists; otherwise it caches the hidden UI root and the log label, and it can hook
 * Unity's log callback. HandleLog adds a colored, timestamped entry to a rolling window of
 * logLinesLimit entries and mirrors that window into the label. Update opens the overlay when the
 * set number of fingers touch or D is pressed. btnClose hides it, and showPage shows only the page
 * whose name is the argument plus "Page".
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class DebugTools : MonoBehaviour 
{

	
	public int fingersToActivate = 5;
	public bool dontDestroy;
	public bool enableDebug = true;
	public bool routeSystemLogs ;
	public int logLinesLimit = 200;

	public GameObject[] pages ;

	#region private:

	/// <summary>
	/// Set only when dontDestroy is on; any later persistent copy sees it and destroys itself.
	/// </summary>
	static DebugTools instance = null;
	// The tool whose HandleLog is the log callback; destroying it removes the callback.
	static DebugTools logOwner = null;
	
	#region members
	private GameObject debugUiRoot;
	private List<string> collectedLogs ;
	private UILabel logMsgLabel;
	private StringBuilder logStrings ;
	private string logText;

	#endregion
	
	
	#endregion

	
	#region private
	void Awake()
	{
		if (enableDebug) 
		{
			if ( dontDestroy )
			{
				if (instance != null)
				{
					Debug.LogWarning("Instance is already there... we kill this one");
					GameObject.Destroy(gameObject);
					return ; 
				}

				GameObject.DontDestroyOnLoad(gameObject);
				instance = this;
			}
		
			collectedLogs = new List<string>();
			debugUiRoot = transform.Find("DebugUIRoot").gameObject;
			debugUiRoot.SetActive(false);

			logStrings = new StringBuilder();
			logMsgLabel = debugUiRoot.transform.Find("LoggerPage/logPanel/log_msg").GetComponent(typeof( UILabel )) as UILabel ;
			if (routeSystemLogs)
			{
				Application.RegisterLogCallback(HandleLog);
				logOwner = this;
			}
		}
		else
		{
			GameObject.Destroy(gameObject);
			return ; 
		}
	}


	void HandleLog(string logString, string stackTrace, LogType logType) 
	{
		string outLog = string.Empty;

		switch (logType) 
		{
		case LogType.Error :
			outLog = "[aa0000]"+logString+"[-]";
			break;
		case LogType.Exception:
			outLog = "[ff0000]"+logString+"[-]";
			break;
		case LogType.Warning:
			outLog = "[aaaa00]"+logString+"[-]";
			break;
		default:
			outLog = logString;
			break;
		}
		
		// Example: a warning "x" at 3.456 seconds becomes "3.46:W:[aaaa00]x[-]" followed by two
		// newlines.
		string entry = string.Format("{0:.##}:{1}:{2}\n\n" , Time.time , logType.ToString().Substring(0,1) , outLog );

		collectedLogs.Add( entry );
		logText += entry ;
		// logText is the entries of collectedLogs joined in order, so cutting the first entry's
		// length from its front drops exactly that entry and keeps the count at logLinesLimit.
		if( collectedLogs.Count > logLinesLimit)
		{
			logText = logText.Remove(0,collectedLogs[0].Length);
			collectedLogs.RemoveAt(0);
		}
		logMsgLabel.text = logText ;
	}
	
	void Start()
	{
		showPage("Logger");
	}

	void OnDestroy()
	{
		// Only the tool recorded as the log owner clears the global callback.
		if (logOwner == this)
			Application.RegisterLogCallback(null);
	}
	
	void Update()
	{
		if (!debugUiRoot.activeSelf) {
			if( Input.touches.Length == fingersToActivate ||
				Input.GetKeyDown(KeyCode.D) )
				debugUiRoot.SetActive( true );
		}
	}
	#endregion
	#region public

	public void btnClose()
	{
		debugUiRoot.SetActive(false);
	}

	public void showPage(string s)
	{
		foreach( GameObject g in pages)
		{
			// Example: showPage("Logger") activates the object named LoggerPage and deactivates
			// every other entry in pages.
			if (g.name == (s+"Page"))
				g.SetActive(true);
			else
				g.SetActive(false);
		}
	}
	#endregion
}
