// Stand-in for Unity's UI components (UnityEngine.UI, UnityEngine.Events, UnityEngine.SceneManagement):
// they hold their text and state and draw nothing; an input field gets focus and typed text from the host.
using System.Collections.Generic;

namespace UnityEngine.UI{
	public class Text : MonoBehaviour {
		public string text = "";
	}

	public class Scrollbar : MonoBehaviour {
		public float value;
	}

	public class ScrollRect : MonoBehaviour {
		public Scrollbar verticalScrollbar;
		public float verticalNormalizedPosition;
	}

	public class InputField : MonoBehaviour {
		public string text = "";
		public bool isFocused{ get; private set; }
		public void Select(){}
		public void ActivateInputField(){ isFocused = true; }
		public void DeactivateInputField(){ isFocused = false; }
	}
}

namespace UnityEngine.Events{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent {
		List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call){ listeners.Add(call); }
		public void Invoke(){ foreach(UnityAction call in listeners.ToArray()){ call(); } }
	}

	public class UnityEvent<T0> {
		List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call){ listeners.Add(call); }
		public void Invoke(T0 arg0){ foreach(UnityAction<T0> call in listeners.ToArray()){ call(arg0); } }
	}
}

namespace UnityEngine.SceneManagement{
	public struct Scene {
		public string name;
	}

	/// <summary>One scene: loading another only makes its name the active one.</summary>
	public static class SceneManager {
		static Scene active = new Scene{ name = "" };
		public static Scene GetActiveScene(){ return active; }
		public static void LoadScene(string sceneName){ active = new Scene{ name = sceneName }; }
	}
}
