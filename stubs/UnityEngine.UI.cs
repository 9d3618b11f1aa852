// Stand-in for Unity's UI module (not rebuilt here): a Text and a Button that print their changes.
using System;

namespace UnityEngine.UI {
	public class Text : Component {
		string value;
		public string text {
			get { return value; }
			set {
				if (value != this.value) Console.WriteLine (name + ": " + value);
				this.value = value;
			}
		}
	}

	public class Button : Component {
		bool on = true;
		public bool interactable {
			get { return on; }
			set {
				if (value != on) Console.WriteLine (name + (value ? " enabled" : " disabled"));
				on = value;
			}
		}
	}
}
