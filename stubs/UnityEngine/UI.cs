// Stand-in for the Unity engine's UI components (UnityEngine.UI): plain holders of what src/
// sets and reads. Nothing is drawn; the host reads these to show the screen.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Image : MonoBehaviour
	{
		public Sprite	sprite;
		public Color	color;

		public RectTransform	rectTransform	{ get { return (RectTransform)transform; } }
	}

	public class Text : MonoBehaviour
	{
		public string		text;
		public FontStyle	fontStyle;
	}

	public class Button : MonoBehaviour
	{
		public UnityEvent	onClick = new UnityEvent();

		public Image	image	{ get { return GetComponent<Image>(); } }

		internal override Component CloneFor(GameObject go)
		{
			Button	copy = (Button)base.CloneFor(go);
			copy.onClick = new UnityEvent();
			return copy;
		}
	}

	public class InputField : MonoBehaviour
	{
		public string				text;
		public UnityEvent<string>	onEndEdit = new UnityEvent<string>();

		internal override Component CloneFor(GameObject go)
		{
			InputField	copy = (InputField)base.CloneFor(go);
			copy.onEndEdit = new UnityEvent<string>();
			return copy;
		}
	}
}
