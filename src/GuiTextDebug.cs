/*
 * Collects log lines in one static buffer shared by every instance and can forward each line to
 * Unity's console. Log and LogError differ only in the console call they make. The buffer is
 * cleared all at once after the line count passes MaxLine. Start builds a top-left-aligned text
 * style in contentTextColor.
 */
using UnityEngine;
using System.Text;

	public class GuiTextDebug : MonoBehaviour
	{
		
	
		public GUIStyle debugBoxStyle;
		public float leftSide;
		public float windowPosition = 120;
	    private static StringBuilder windowText = new StringBuilder(1024);
	   private static int lineCounter =0;
	   private static int MaxLine = 200;
		private bool showBox = false;
		private Vector2 scrollViewVector =  Vector2.zero;

		public Color contentTextColor = Color.yellow;
		public float debugWidth = 1000;
		public float debugHeight = 400;
		public float viewWidth = 600;
		public bool debugIsOn = true;

        void Start()
		{
			debugBoxStyle = new GUIStyle( );
			debugBoxStyle.alignment = TextAnchor.UpperLeft;
			debugBoxStyle.normal.textColor = contentTextColor;
			leftSide = 120;
		}
		//add for debug
        public static void Log(string newString, bool bLog=true)
		{
			
			// The buffer clears only when the counter is above MaxLine. With 200, it holds 201
			// lines, and the 202nd call empties it and starts over with that line.
			if (lineCounter > MaxLine)
			{
				windowText.Remove(0, windowText.Length);
				lineCounter = 0;

			}
			
			// The newline goes before the text, so the buffer starts with an empty line.
			windowText.AppendLine();
			windowText.Append(newString);
			lineCounter++;
			if(bLog)
			    Debug.Log(newString);

		}
      
		public static void LogError(string newString, bool bLog=true)
		{
			
			if (lineCounter > MaxLine)
			{
				windowText.Remove(0, windowText.Length);
				lineCounter = 0;

			}
			
			windowText.AppendLine();
			windowText.Append(newString);
			lineCounter++;
			if(bLog)
				Debug.LogError(newString);

		}
		/// <summary>
		/// The new limit applies from the next Log or LogError call; a limit below the current
		/// count clears the buffer on that call.
		/// </summary>
		public static void SetMaxLine(int num)
		{
			MaxLine = num;
		}

	}
