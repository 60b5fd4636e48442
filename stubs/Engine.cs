// Stand-in for the Unity engine's core: one scene held in memory, components and their messages found
// by name with reflection, coroutines, Invoke and Destroy, and the frame step that the host calls.
// No renderer and no physics.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine{
	public class Object {
		internal bool destroyed;
		string _name;
		public virtual string name{ get{return _name;} set{_name = value;} }
		internal virtual bool alive{ get{return !destroyed;} }

		public static implicit operator bool(Object o){ return !ReferenceEquals(o, null) && o.alive; }
		public static bool operator ==(Object a, Object b){
			if(!a || !b){
				return !a && !b;
			}
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b){ return !(a == b); }
		public override bool Equals(object o){ return o is Object other ? this == other : (o == null && !this); }
		public override int GetHashCode(){ return base.GetHashCode(); }
		public override string ToString(){ return name; }

		public static void Destroy(Object obj){
			if(obj){
				Host.destroyQueue.Add(obj);
			}
		}
		public static T Instantiate<T>(T original) where T : Object {
			GameObject copy = Host.clone((original as GameObject) ?? (original as Component).gameObject, null);
			if(original is Component c){
				return (T)(Object)copy.components[c.gameObject.components.IndexOf(c)];
			}
			return (T)(Object)copy;
		}
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
			T copy = Instantiate(original);
			Transform tf = copy is GameObject g ? g.transform : (copy as Component).transform;
			tf.position = position;
			tf.rotation = rotation;
			return copy;
		}
		public static T FindObjectOfType<T>() where T : Object {
			return FindObjectsOfType<T>().FirstOrDefault();
		}
		public static T[] FindObjectsOfType<T>() where T : Object {
			return Host.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().ToArray();
		}
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component>();
		bool active = true;
		public int layer;
		/// <summary>
		/// Any string is accepted as a tag here; Unity throws when a tag not defined in the project
		/// is set or searched for.
		/// </summary>
		public string tag = "Untagged";
		public Transform transform{ get; internal set; }

		public GameObject(string name){
			this.name = name;
			transform = attach(new Transform());
			Host.objects.Add(this);
		}

		public bool activeSelf{ get{return active;} }
		public bool activeInHierarchy{ get{return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);} }
		/// <summary>
		/// Deactivating sends nothing here, while Unity sends OnDisable to the enabled behaviours
		/// of objects that leave the hierarchy.
		/// </summary>
		public void SetActive(bool value){
			if(active == value){
				return;
			}
			active = value;
			if(activeInHierarchy){
				wakeTree();
			}
		}
		internal void wakeTree(){
			foreach(MonoBehaviour b in components.OfType<MonoBehaviour>().ToList()){
				b.wake();
			}
			foreach(Transform child in transform.children.Where(c => c.gameObject.activeSelf).ToList()){
				child.gameObject.wakeTree();
			}
		}
		T attach<T>(T c) where T : Component {
			c.gameObject = this;
			components.Add(c);
			return c;
		}
		public T AddComponent<T>() where T : Component, new() {
			T c = attach(new T());
			if(c is MonoBehaviour b && activeInHierarchy){
				b.wake();
			}
			return c;
		}
		public T GetComponent<T>(){
			return components.Where(c => c).OfType<T>().FirstOrDefault();
		}
		public T GetComponentInParent<T>(){
			for(Transform t = transform; !(t is null); t = t.parent){
				T c = t.gameObject.GetComponent<T>();
				if(c != null){
					return c;
				}
			}
			return default(T);
		}
		public void SendMessage(string methodName, SendMessageOptions options = SendMessageOptions.RequireReceiver){
			if(!call(methodName, new object[0], null) && options == SendMessageOptions.RequireReceiver){
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}
		/// <summary>Calls the method on each of its MonoBehaviours that has it; true when one did.</summary>
		internal bool call(string methodName, object[] args, Type attribute){
			bool received = false;
			foreach(MonoBehaviour b in components.OfType<MonoBehaviour>().ToList()){
				received |= Host.call(b, methodName, args, attribute);
			}
			return received;
		}
		public static GameObject Find(string name){
			return Host.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
		}
		public static GameObject[] FindGameObjectsWithTag(string tag){
			return Host.objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();
		}
	}

	public class Component : Object {
		public GameObject gameObject{ get; internal set; }
		public Transform transform{ get{return gameObject.transform;} }
		public override string name{ get{return gameObject.name;} set{gameObject.name = value;} }
		public string tag{ get{return gameObject.tag;} set{gameObject.tag = value;} }
		internal override bool alive{ get{return !destroyed && gameObject.alive;} }
		public T GetComponent<T>(){ return gameObject.GetComponent<T>(); }
		public T GetComponentInParent<T>(){ return gameObject.GetComponentInParent<T>(); }
		public void SendMessage(string methodName, SendMessageOptions options = SendMessageOptions.RequireReceiver){
			gameObject.SendMessage(methodName, options);
		}
		internal virtual Component copy(){ return (Component)MemberwiseClone(); }
	}

	public class Transform : Component {
		Transform _parent;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		/// <summary>
		/// World position here is the parent's position plus the local position, ignoring the
		/// parent's rotation and scale, which Unity applies.
		/// </summary>
		public Vector3 position{
			get{return _parent is null ? localPosition : _parent.position + localPosition;}
			set{localPosition = _parent is null ? value : value - _parent.position;}
		}
		public Transform parent{
			get{return _parent;}
			set{
				Vector3 pos = position;
				_parent?.children.Remove(this);
				_parent = value;
				_parent?.children.Add(this);
				position = pos;
			}
		}
		public int childCount{ get{return children.Count;} }
		public Transform GetChild(int index){ return children[index]; }
		public Transform Find(string path){
			Transform t = this;
			foreach(string part in path.Split('/')){
				t = t?.children.FirstOrDefault(c => c.gameObject.name == part);
			}
			return t;
		}
		/// <summary>
		/// Adds straight to localPosition, ignoring the object's rotation, while Unity's Translate
		/// by default moves along the object's own axes.
		/// </summary>
		public void Translate(float x, float y, float z){
			localPosition += new Vector3(x, y, z);
		}
	}

	public class Behaviour : Component {
		bool _enabled = true;
		/// <summary>
		/// Disabling sends nothing here, while Unity sends OnDisable.
		/// </summary>
		public bool enabled{
			get{return _enabled;}
			set{
				bool enabling = value && !_enabled;
				_enabled = value;
				if(enabling && this is MonoBehaviour b && b.awoken && gameObject.activeInHierarchy){
					Host.send(b, "OnEnable");
				}
			}
		}
		internal bool isActiveAndEnabled{ get{return enabled && alive && gameObject.activeInHierarchy;} }
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started;

		internal void wake(){
			if(!awoken){
				awoken = true;
				Host.send(this, "Awake");
			}
			if(enabled && alive){
				Host.send(this, "OnEnable");
			}
		}
		public Coroutine StartCoroutine(IEnumerator routine){
			Coroutine c = new Coroutine(this, routine);
			Host.coroutines.Add(c);
			c.step();
			return c;
		}
		public void Invoke(string methodName, float time){
			Host.invokes.Add(new Host.Invocation{ owner = this, method = methodName, due = Time.time + time });
		}
		public static void print(object message){
			Debug.Log(message);
		}
	}

	public class Coroutine {
		internal MonoBehaviour owner;
		internal bool done;
		Stack<IEnumerator> stack = new Stack<IEnumerator>();
		float waitUntil;
		AsyncOperation waitFor;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine){
			this.owner = owner;
			stack.Push(routine);
		}
		internal void step(){
			if(waitFor != null && !waitFor.isDone || Time.time < waitUntil){
				return;
			}
			waitFor = null;
			while(stack.Count > 0){
				IEnumerator top = stack.Peek();
				if(!top.MoveNext()){
					stack.Pop();
					continue;
				}
				if(top.Current is IEnumerator nested){
					stack.Push(nested);
					continue;
				}
				if(top.Current is WaitForSeconds wait){
					waitUntil = Time.time + wait.seconds;
				}
				waitFor = top.Current as AsyncOperation;
				return;
			}
			done = true;
		}
	}

	public class WaitForSeconds {
		internal float seconds;
		public WaitForSeconds(float seconds){ this.seconds = seconds; }
	}

	public class AsyncOperation {
		volatile bool _isDone;
		public bool isDone{ get{return _isDone;} internal set{_isDone = value;} }
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	/// <summary>The host's side of the engine: what the editor or player would do.</summary>
	public static class Host {
		internal class Invocation { public MonoBehaviour owner; public string method; public float due; }
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Invocation> invokes = new List<Invocation>();
		internal static List<Object> destroyQueue = new List<Object>();
		static Dictionary<(Type, string, int, Type), MethodInfo> methods = new Dictionary<(Type, string, int, Type), MethodInfo>();
		static float lastFrameTime;

		/// <summary>Starts an empty scene: every object, coroutine, Invoke and key press goes.</summary>
		public static void reset(){
			objects.Clear();
			coroutines.Clear();
			invokes.Clear();
			destroyQueue.Clear();
			Input.down.Clear();
			Input.up.Clear();
		}
		public static void pressKey(KeyCode key){
			Input.down.Add(key);
		}
		/// <summary>Types text into the input field that has focus, if any.</summary>
		public static void type(string text){
			UI.InputField field = Object.FindObjectsOfType<UI.InputField>().FirstOrDefault(f => f.isFocused);
			if(field){
				field.text += text;
			}
		}
		/// <summary>One frame: pending Starts, Update, FixedUpdate, coroutines, due Invokes, then Destroys.</summary>
		public static void step(){
			Time.deltaTime = Time.time - lastFrameTime;
			lastFrameTime = Time.time;
			List<MonoBehaviour> behaviours = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
			foreach(MonoBehaviour b in behaviours.Where(b => !b.started).ToList()){
				if(b.isActiveAndEnabled){
					b.started = true;
					send(b, "Start");
				}
			}
			// Each frame runs Update, then FixedUpdate, once each; Unity runs FixedUpdate before
			// Update on its own fixed timestep, zero or more times a frame, and also sends
			// LateUpdate, which this loop never does.
			foreach(string message in new[]{"Update", "FixedUpdate"}){
				foreach(MonoBehaviour b in behaviours){
					if(b.isActiveAndEnabled){
						send(b, message);
					}
				}
			}
			foreach(Coroutine c in coroutines.ToList()){
				// Coroutines of an inactive object are only paused here and resume when it
				// returns, while Unity stops them on deactivation.
				if(c.owner && c.owner.gameObject.activeInHierarchy){
					try{
						c.step();
					}
					catch(Exception e){
						c.done = true;
						Debug.LogException(e);
					}
				}
			}
			coroutines.RemoveAll(c => c.done || !c.owner);
			foreach(Invocation i in invokes.Where(i => i.due <= Time.time).ToList()){
				invokes.Remove(i);
				if(i.owner){
					send(i.owner, i.method);
				}
			}
			foreach(Object o in destroyQueue.ToList()){
				destroy(o);
			}
			destroyQueue.Clear();
			Input.up = new HashSet<KeyCode>(Input.down);
			Input.down.Clear();
		}
		/// <summary>
		/// Destroying sends no OnDisable or OnDestroy here, unlike Unity.
		/// </summary>
		static void destroy(Object o){
			o.destroyed = true;
			if(o is Component c){
				c.gameObject.components.Remove(c);
				return;
			}
			GameObject g = (GameObject)o;
			objects.Remove(g);
			g.transform.parent = null;
			foreach(Transform child in g.transform.children.ToList()){
				destroy(child.gameObject);
			}
		}
		internal static GameObject clone(GameObject original, Transform parent){
			// The copy keeps the original's name, while Unity appends (Clone).
			GameObject copy = new GameObject(original.name);
			copy.SetActive(original.activeSelf);
			copy.layer = original.layer;
			copy.tag = original.tag;
			copy.components.Clear();
			foreach(Component c in original.components){
				// MemberwiseClone gives a shallow copy, so fields pointing at objects inside the
				// copied hierarchy still point at the originals; Unity redirects such references
				// to the copies.
				Component cc = c.copy();
				cc.gameObject = copy;
				if(cc is Transform tf){
					tf.children = new List<Transform>();
					tf.parent = null;
					copy.transform = tf;
				}
				if(cc is MonoBehaviour b){
					b.awoken = b.started = false;
				}
				copy.components.Add(cc);
			}
			copy.transform.parent = parent;
			copy.transform.position = original.transform.position;
			foreach(Transform child in original.transform.children){
				clone(child.gameObject, copy.transform);
			}
			if(parent == null && copy.activeInHierarchy){
				copy.wakeTree();
			}
			return copy;
		}
		/// <summary>Sends a message with no arguments; true when a method of that name was found.</summary>
		internal static bool send(Component target, string methodName){
			return call(target, methodName, new object[0], null);
		}
		/// <summary>Calls the method of that name and argument count, marked with the attribute when one is given.</summary>
		internal static bool call(Component target, string methodName, object[] args, Type attribute){
			Type type = target.GetType();
			if(!methods.TryGetValue((type, methodName, args.Length, attribute), out MethodInfo method)){
				for(Type t = type; t != null && method == null; t = t.BaseType){
					method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length
							&& (attribute == null || m.IsDefined(attribute)));
				}
				methods[(type, methodName, args.Length, attribute)] = method;
			}
			if(method == null){
				return false;
			}
			try{
				object result = method.Invoke(target, args);
				if(result is IEnumerator routine && target is MonoBehaviour b){
					b.StartCoroutine(routine);
				}
			}
			catch(TargetInvocationException e){
				Debug.LogException(e.InnerException);
			}
			return true;
		}
		/// <summary>Sends a message to every MonoBehaviour in the scene.</summary>
		internal static void broadcast(string methodName){
			foreach(MonoBehaviour b in objects.SelectMany(o => o.components).OfType<MonoBehaviour>().ToList()){
				send(b, methodName);
			}
		}
	}
}
