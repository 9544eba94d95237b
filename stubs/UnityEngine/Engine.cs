// Stand-in for the Unity player's inside: the scene's objects, the life cycle in Unity's order
// (Awake, OnEnable, Start, FixedUpdate in fixedDeltaTime steps of the scaled time, Update,
// coroutines and Invoke, LateUpdate, OnGUI, then Destroy and scene loads at the end of the frame),
// messages found by name, and Instantiate. As Unity's serializer does, a script made by AddComponent
// gets an instance in each null serialized field of a [Serializable] class, made without a
// constructor where the class has no parameterless one; Instantiate copies such values the same way.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		internal static readonly List<GameObject> Objects = new List<GameObject>();
		internal static bool MakingAsset;
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly List<Coroutine> routines = new List<Coroutine>();
		static readonly List<InvokeCall> invokes = new List<InvokeCall>();
		static readonly Dictionary<string, MethodInfo[]> methodCache = new Dictionary<string, MethodInfo[]>();
		internal static Action PendingLoad;

		class InvokeCall { public MonoBehaviour owner; public string method; public float time, repeat; }

		// ---- messages ----
		static MethodInfo[] Methods(Type type, string name)
		{
			string key = type.AssemblyQualifiedName + ":" + name;
			MethodInfo[] found;
			if (methodCache.TryGetValue(key, out found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && list.Count == 0; t = t.BaseType)
				list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod));
			return methodCache[key] = list.ToArray();
		}

		// Calls the method of that name; a returned IEnumerator is handed back to the caller.
		internal static object Call(object target, string name, object arg = null)
		{
			MethodInfo[] ms = Methods(target.GetType(), name);
			MethodInfo m = arg == null ? ms.FirstOrDefault(x => x.GetParameters().Length == 0) ?? ms.FirstOrDefault()
				: ms.FirstOrDefault(x => x.GetParameters().Length == 1 && x.GetParameters()[0].ParameterType.IsInstanceOfType(arg))
				?? ms.FirstOrDefault(x => x.GetParameters().Length == 0) ?? ms.FirstOrDefault();
			if (m == null) return null;
			object[] args = m.GetParameters().Length == 0 ? new object[0] : new object[] { arg ?? DefaultOf(m.GetParameters()[0].ParameterType) };
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}
		static object DefaultOf(Type t) { return t.IsValueType ? Activator.CreateInstance(t) : null; }

		// A message: the method of that name if there is one; an IEnumerator it returns runs as a coroutine.
		internal static bool Message(object target, string name, object arg = null)
		{
			if (Methods(target.GetType(), name).Length == 0) return false;
			object r = Call(target, name, arg);
			if (r is IEnumerator && target is MonoBehaviour) StartRoutine((MonoBehaviour)target, (IEnumerator)r, name);
			return true;
		}
		internal static bool HasMessage(object target, string name) { return Methods(target.GetType(), name).Length > 0; }

		// ---- life cycle ----
		internal static void Awaken(Component c)
		{
			if (c.awoken || c.destroyed) return;
			c.awoken = true;
			c.EngineAwake();
			if (c is MonoBehaviour) Message(c, "Awake");
			Behaviour b = c as Behaviour;
			if (b != null && b.enabled && !c.destroyed && c.go.activeInHierarchy) SetEnabled(b, true);
		}

		internal static void SetEnabled(Behaviour b, bool on)
		{
			if (b.enableCalled == on) return;
			b.enableCalled = on;
			if (b is MonoBehaviour) Message(b, on ? "OnEnable" : "OnDisable");
		}

		internal static void ActivationChanged(GameObject g, bool nowActive)
		{
			foreach (Component c in g.components.ToArray())
			{
				if (nowActive) { if (!c.awoken) Awaken(c); else if (c is Behaviour && ((Behaviour)c).enabled) SetEnabled((Behaviour)c, true); }
				else
				{
					if (c is Behaviour) SetEnabled((Behaviour)c, false);
					if (c is MonoBehaviour) StopRoutines((MonoBehaviour)c, r => true);
				}
			}
			foreach (Transform child in g.transform.children.ToArray())
				if (child.gameObject.activeSelf) ActivationChanged(child.gameObject, nowActive);
		}

		static IEnumerable<MonoBehaviour> Live()
		{
			return Objects.ToArray().Where(g => g.activeInHierarchy)
				.SelectMany(g => g.components.OfType<MonoBehaviour>().ToArray());
		}

		static void Each(string message)
		{
			foreach (MonoBehaviour m in Live())
				if (m.started && m.enabled && !m.destroyed && m.go.activeInHierarchy && HasMessage(m, message)) Call(m, message);
		}

		internal static void RunStarts()
		{
			MonoBehaviour[] waiting;
			while ((waiting = Live().Where(m => m.awoken && !m.started && m.enabled && !m.destroyed).ToArray()).Length > 0)
				foreach (MonoBehaviour m in waiting)
					if (!m.started && !m.destroyed && m.enabled && m.go.activeInHierarchy) { m.started = true; Message(m, "Start"); }
		}

		internal static void RunFrame()
		{
			Time.BeginFrame();
			Input.BeginFrame();
			RunStarts();
			// As many fixed steps as whole fixedDeltaTimes of game time have passed: none while
			// the time scale is 0.
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				Each("FixedUpdate");
			}
			Each("Update");
			RunInvokes();
			RunRoutines();
			Each("LateUpdate");
			GUI.RunOnGUI(Live().Where(m => m.started && m.enabled && HasMessage(m, "OnGUI")).ToArray());
			RunDestroys();
			if (PendingLoad != null) { Action load = PendingLoad; PendingLoad = null; load(); }
		}

		// ---- coroutines ----
		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator e, string methodName = null)
		{
			Coroutine r = new Coroutine { owner = owner, Root = e, MethodName = methodName };
			r.stack.Push(e);
			routines.Add(r);
			Step(r);
			return r;
		}

		static void Step(Coroutine r)
		{
			r.steppedFrame = Time.frameCount;
			r.waitUntil = null;
			while (!r.done)
			{
				IEnumerator top = r.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); more = false; r.stack.Clear(); }
				if (!more)
				{
					if (r.stack.Count > 0) r.stack.Pop();
					if (r.stack.Count == 0) { r.done = true; routines.Remove(r); }
					continue;
				}
				object cur = top.Current;
				if (cur is IEnumerator) { r.stack.Push((IEnumerator)cur); continue; }
				if (cur is Coroutine) { Coroutine c = (Coroutine)cur; r.waitUntil = () => c.done; }
				else if (cur is WaitForSeconds) { float until = Time.time + ((WaitForSeconds)cur).seconds; r.waitUntil = () => Time.time >= until; }
				else if (cur is AsyncOperation) { AsyncOperation a = (AsyncOperation)cur; r.waitUntil = () => a.isDone; }
				// Any other yielded value, null included, leaves waitUntil empty, so the routine
				// goes on in the next frame's RunRoutines. Unity's WaitForEndOfFrame and
				// WaitForFixedUpdate get no timing of their own here, while Unity resumes them at
				// the end of the same frame and after a fixed step.
				return;
			}
		}

		// A routine resumes once a frame after Update, unless it stepped already this frame or
		// still waits.
		static void RunRoutines()
		{
			foreach (Coroutine r in routines.ToArray())
			{
				if (r.done || r.steppedFrame == Time.frameCount) continue;
				if (r.owner == null || !r.owner.go.activeInHierarchy) { routines.Remove(r); r.done = true; continue; }
				if (r.waitUntil == null || r.waitUntil()) Step(r);
			}
		}

		internal static void StopRoutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine r in routines.Where(x => x.owner == (object)owner && which(x)).ToArray()) { r.done = true; routines.Remove(r); }
		}

		// ---- Invoke ----
		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			invokes.Add(new InvokeCall { owner = owner, method = method, time = Time.time + time, repeat = repeat });
		}
		internal static void CancelInvokes(MonoBehaviour owner, string method)
		{
			invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
		}
		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return invokes.Any(i => i.owner == (object)owner && (method == null || i.method == method));
		}
		static void RunInvokes()
		{
			foreach (InvokeCall i in invokes.OrderBy(x => x.time).ToArray())
			{
				if (i.owner == null) { invokes.Remove(i); continue; }
				if (i.time > Time.time || !i.owner.go.activeInHierarchy || !invokes.Contains(i)) continue;
				if (i.repeat > 0) i.time += i.repeat; else invokes.Remove(i);
				Message(i.owner, i.method);
			}
		}

		// ---- Destroy ----
		internal static void QueueDestroy(Object o, float t) { destroyQueue.Add(new KeyValuePair<Object, float>(o, Time.time + t)); }

		static void RunDestroys()
		{
			foreach (var d in destroyQueue.ToArray())
				if (d.Value <= Time.time) { destroyQueue.Remove(d); if (d.Key) DestroyNow(d.Key); }
		}

		internal static void DestroyNow(Object o)
		{
			GameObject g = o as GameObject;
			if (g != null)
			{
				foreach (Transform child in g.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in g.components.ToArray()) DestroyComponent(c);
				if (g.transform.parentTransform != null) g.transform.parentTransform.children.Remove(g.transform);
				Objects.Remove(g);
				g.destroyed = true;
			}
			else if (o is Transform) Debug.LogError("Destroying the transform component is not allowed.");
			else if (o is Component) { DestroyComponent((Component)o); ((Component)o).go.components.Remove((Component)o); }
			else o.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			if (c is Behaviour) SetEnabled((Behaviour)c, false);
			if (c is MonoBehaviour)
			{
				MonoBehaviour m = (MonoBehaviour)c;
				StopRoutines(m, r => true);
				CancelInvokes(m, null);
				if (c.awoken) Message(c, "OnDestroy");
			}
			c.destroyed = true;
		}

		// ---- scenes ----
		internal static void UnloadScene()
		{
			foreach (GameObject g in Objects.ToArray())
				if (!g.destroyed && g.transform.parent == null && !g.keepOnLoad) DestroyNow(g);
			// Clearing the queue also drops delayed Destroy calls aimed at objects kept across the
			// load, which Unity still destroys when their time comes.
			destroyQueue.Clear();
		}

		internal static void Clear()
		{
			foreach (GameObject g in Objects.ToArray()) { foreach (Component c in g.components) c.destroyed = true; g.destroyed = true; }
			Objects.Clear();
			destroyQueue.Clear();
			routines.Clear();
			invokes.Clear();
			PendingLoad = null;
		}

		internal static void MakeAsset(GameObject g)
		{
			g.isAsset = true;
			Objects.Remove(g);
			foreach (Transform c in g.transform.children) MakeAsset(c.gameObject);
		}

		// ---- Instantiate ----
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (source == null) return CloneAsset(original);
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CloneTree(source, null, map);
			copy.name = source.name + "(Clone)";
			foreach (var pair in map.ToArray())
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			Register(copy);
			if (copy.activeInHierarchy) ActivateNew(copy);
			return (Object)map[original];
		}

		static Object CloneAsset(Object original)
		{
			Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			CopyFields(original, copy, map);
			copy.name = original.name + "(Clone)";
			return copy;
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			GameObject dst = new GameObject(src.name, false) { layer = src.layer, tag = src.tag };
			dst.activeFlag = src.activeFlag;
			map[src] = dst; map[src.transform] = dst.transform;
			Transform t = dst.transform;
			t.localPosition = src.transform.localPosition; t.localRotation = src.transform.localRotation; t.localScale = src.transform.localScale;
			if (parent != null) { t.parentTransform = parent; parent.children.Add(t); }
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = dst;
				dst.components.Add(n);
				map[c] = n;
				if (c is Behaviour) ((Behaviour)n).enabled = ((Behaviour)c).enabled;
			}
			foreach (Transform child in src.transform.children) CloneTree(child.gameObject, t, map);
			return dst;
		}

		static void Register(GameObject g)
		{
			g.isAsset = false;
			Objects.Add(g);
			foreach (Transform c in g.transform.children) Register(c.gameObject);
		}
		static void ActivateNew(GameObject g)
		{
			foreach (Component c in g.components.ToArray()) Awaken(c);
			foreach (Transform c in g.transform.children.ToArray()) if (c.gameObject.activeInHierarchy) ActivateNew(c.gameObject);
		}

		static readonly Assembly engineAssembly = typeof(Engine).Assembly;

		// Unity copies what it serializes: the engine's own state, and a script's public or
		// [SerializeField] fields; a reference inside the copied tree points at its copy.
		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
			{
				bool engineType = t.Assembly == engineAssembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!engineType && !Serialized(f)) continue;
					if (f.IsInitOnly && !engineType || !engineType && !Serializable(f.FieldType)) continue;
					f.SetValue(to, CopyValue(f.GetValue(from), map, engineType, 0));
				}
			}
		}

		static bool Serialized(FieldInfo f) { return f.IsPublic && !f.IsNotSerialized || f.IsDefined(typeof(SerializeField), false); }

		static bool Serializable(Type t)
		{
			if (t.IsArray) return Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			// System types marked [Serializable], such as Dictionary, pass this test and their
			// fields get copied. Unity serializes no such collection type beyond List<> and
			// arrays.
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| t.IsValueType && t.Assembly == engineAssembly || t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);
		}

		internal static void FillSerialized(Component c)
		{
			for (Type t = c.GetType(); t.Assembly != engineAssembly; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (Serialized(f) && !f.IsInitOnly && f.FieldType.IsClass
						&& f.FieldType.Assembly != typeof(string).Assembly && f.FieldType.IsDefined(typeof(SerializableAttribute), false) && f.GetValue(c) == null)
						f.SetValue(c, NewSerialized(f.FieldType));
		}

		static object NewSerialized(Type t)
		{
			return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
		}

		static object CopyValue(object v, Dictionary<object, object> map, bool engineType, int depth)
		{
			if (v == null || v is string || v.GetType().IsValueType && !(v is IList)) return v;
			object mapped;
			if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
			if (engineType || depth > 8) return v;
			if (v is Array)
			{
				Array a = (Array)v, b = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) b.SetValue(CopyValue(a.GetValue(i), map, false, depth + 1), i);
				return b;
			}
			if (v is IList)
			{
				IList n = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in (IList)v) n.Add(CopyValue(e, map, false, depth + 1));
				return n;
			}
			object copy = NewSerialized(v.GetType());
			foreach (FieldInfo f in v.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (!f.IsNotSerialized) f.SetValue(copy, CopyValue(f.GetValue(v), map, false, depth + 1));
			return copy;
		}
	}
}
