// Stand-in for Unity's engine API: the UI components that the game uses.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
	/// <summary>
	/// A button whose click calls its listeners.
	/// </summary>
	public class Button : Component
	{
		/// <summary>
		/// The listeners of a click.
		/// </summary>
		public class ButtonClickedEvent
		{
			private readonly List<Action> listeners = new List<Action>();

			public void AddListener(Action listener)
			{
				listeners.Add(listener);
			}

			public void Invoke()
			{
				foreach (Action listener in listeners)
				{
					listener();
				}
			}
		}

		public readonly ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	/// <summary>
	/// A picture with a tint.
	/// </summary>
	public class Image : Component
	{
		public Color color = Color.white;
	}

	/// <summary>
	/// A label.
	/// </summary>
	public class Text : Component
	{
		public string text = "";
	}
}
