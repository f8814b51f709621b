/*
 * Keeps an on-screen log for debug builds only. Log pushes each new line onto the top of a buffer,
 * and OnGUI draws the buffer as labels spaced 25 pixels apart.
 */
using UnityEngine;
using System.Collections.Generic;

public class DebugLogManager : MonoBehaviour
{	
	const int LINEHEIGHT = 20;
	const int LINESPACE = 5;
	
	List<string> logBuffer;
	
	static DebugLogManager instance;
	
	public static DebugLogManager Instance
	{
		get
		{
			if(instance == null)
			{
				GameObject go = new GameObject("DebugLogManager");
				go.AddComponent<DebugLogManager>();
				
				instance = go.GetComponent<DebugLogManager>();
			}
			
			return instance;
		}
	}
	
	// Use this for initialization
	void Awake()
	{
		logBuffer = new List<string>();
	}
	
	// Use this for initialization
	void Start()
	{
		
	}
	
	public void Log(string toLog)
	{
		if(Debug.isDebugBuild)
		{
			logBuffer.Insert(0, toLog);
		
			// Drops the oldest line once the newest would start below the screen. For example,
			// with a height of 480, a 21st line gives 20*25+5 = 505 > 480, so one line is removed.
			if(((logBuffer.Count-1) * (LINEHEIGHT + LINESPACE) + LINESPACE) > Screen.height)
			{
				logBuffer.RemoveAt(logBuffer.Count-1);
			}
		}
	}
	
	void OnGUI()
	{
		if(Debug.isDebugBuild)
		{
			int offset = LINESPACE;
			
			for(int i = 0; i < logBuffer.Count; i++)
			{
				GUI.Label(new Rect(LINESPACE, offset, Screen.width, LINEHEIGHT), logBuffer[i]);
				offset += LINEHEIGHT + LINESPACE;
			}
		}
	}
}
