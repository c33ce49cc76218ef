// Stand-in for UnityEngine.UI's Image and Text: state only (their object's transform becomes a RectTransform).
namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class Image : MonoBehaviour
	{
		public RectTransform rectTransform { get { return (RectTransform)transform; } }
	}

	[RequireComponent(typeof(RectTransform))]
	public class Text : MonoBehaviour
	{
		public string text { get; set; } = "";
	}
}
