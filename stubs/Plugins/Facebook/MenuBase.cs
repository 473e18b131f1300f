// Plain stand-in for the Facebook SDK for Unity's example menus (Facebook.Unity.Example.MenuBase), over the
// Facebook stand-in that holds a small social graph in memory: draws the menu with IMGUI, keeps the last result.
using UnityEngine;

namespace Facebook.Unity.Example
{
	public abstract class MenuBase : MonoBehaviour
	{
		// The last result given to HandleResult, as the SDK's example menus show it.
		public string LastResponse { get; protected set; }

		protected abstract void GetGui();

		// The menu, then the last response as its status.
		protected void OnGUI()
		{
			GetGui();
			if (LastResponse != null) GUILayout.Label(LastResponse);
		}

		protected void LabelAndTextField(string label, ref string text)
		{
			GUILayout.BeginHorizontal();
			GUILayout.Label(label, GUILayout.MaxWidth(200));
			text = GUILayout.TextField(text);
			GUILayout.EndHorizontal();
		}

		protected bool Button(string label)
		{
			return GUILayout.Button(label);
		}

		protected void HandleResult(IResult result)
		{
			if (result == null)
			{
				LastResponse = "Null Response\n";
			}
			else if (!string.IsNullOrEmpty(result.Error))
			{
				LastResponse = "Error Response:\n" + result.Error;
			}
			else if (result.Cancelled)
			{
				LastResponse = "Cancelled Response:\n" + result.RawResult;
			}
			else
			{
				LastResponse = "Success Response:\n" + result.RawResult;
			}
		}
	}
}
