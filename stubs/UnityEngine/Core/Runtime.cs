// Stand-in for UnityEngine (the Unity engine, not rebuilt): the object registry, lifecycle messages, coroutines, invokes and destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	internal static class Runtime
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> comps = new List<Component>();
		static readonly List<Component> startQueue = new List<Component>();
		static readonly List<Coroutine> routines = new List<Coroutine>();
		sealed class Invocation { public MonoBehaviour owner; public string method; public float at, repeat; }
		static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
		static List<GameObject> deferred = new List<GameObject>();
		internal static int assetDepth, deferDepth;
		internal static bool endOfFrame;
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static void Reset()
		{
			foreach (var g in objects.ToArray()) if (!g.destroyed && g.transform.parent == null) DestroyNow(g);
			objects.Clear(); comps.Clear(); startQueue.Clear(); routines.Clear(); invokes.Clear(); destroyQueue.Clear(); deferred.Clear();
			assetDepth = deferDepth = 0; endOfFrame = false;
		}

		internal static IEnumerable<GameObject> SceneObjects() => objects.Where(g => !g.destroyed);
		internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
		{
			// Asking for plain Object returns only GameObjects here, while Unity's object search
			// for that type also returns components and other loaded objects.
			if (type == typeof(GameObject) || type == typeof(Object)) return SceneObjects().Where(g => includeInactive || g.activeInHierarchy);
			return comps.Where(c => !c.destroyed && type.IsInstanceOfType(c) && (includeInactive || c.go.activeInHierarchy));
		}
		internal static Object[] Typed(IEnumerable<Object> items, Type type)
		{
			var list = items.ToList();
			var a = (Object[])Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), list.Count);
			list.CopyTo(a);
			return a;
		}
		internal static int RootIndex(Transform t) => objects.Where(g => !g.destroyed && g.transform.parent == null).Select(g => g.transform).ToList().IndexOf(t);

		// registry
		internal static void Register(GameObject g)
		{
			if (assetDepth > 0) { g.isAsset = true; return; }
			objects.Add(g);
			g.sceneHandle = SceneManager.TargetHandle;
			if (deferDepth > 0) deferred.Add(g);
		}
		internal static void Attach(Component c, GameObject g)
		{
			c.go = g;
			g.components.Add(c);
			if (!g.isAsset) comps.Add(c);
		}
		internal static Component AddComponent(GameObject g, Type type)
		{
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract) { Debug.LogError("AddComponent: invalid type " + type); return null; }
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (type == typeof(RectTransform) && !(g.transform is RectTransform)) SwapToRect(g);
				return g.transform;
			}
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
					if (t != null && g.GetComponent(t) == null) AddComponent(g, t);
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c, g);
			if (!g.isAsset)
			{
				if (deferDepth > 0) { if (!deferred.Contains(g)) deferred.Add(g); }
				else if (g.activeInHierarchy) Awaken(c);
			}
			return c;
		}
		static void SwapToRect(GameObject g)
		{
			var old = g.transform; var rt = new RectTransform();
			rt.CopyLocal(old);
			rt.parentT = old.parentT;
			if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
			rt.children.AddRange(old.children);
			foreach (var c in rt.children) c.parentT = rt;
			rt.go = g; g.components[g.components.IndexOf(old)] = rt;
			if (!g.isAsset) { comps.Remove(old); comps.Add(rt); }
			old.destroyed = true;
			g.SetTransform(rt);
		}

		// lifecycle
		internal static void BeginDefer() => deferDepth++;
		internal static void EndDefer()
		{
			if (--deferDepth > 0) return;
			var list = deferred; deferred = new List<GameObject>();
			foreach (var g in list)
				if (!g.destroyed && g.activeInHierarchy)
					foreach (var c in g.components.ToArray()) if (!c.destroyed && g.activeInHierarchy) Awaken(c);
		}
		static void Awaken(Component c)
		{
			if (!c.awoken) { c.awoken = true; Send(c, "Awake"); }
			if (c.destroyed || !c.go.activeInHierarchy) return;
			if (c.IsEnabled && !c.enabledSent) Enable(c);
		}
		static void Enable(Component c)
		{
			c.enabledSent = true;
			if (!c.started && !c.startQueued) { c.startQueued = true; startQueue.Add(c); }
			Send(c, "OnEnable");
		}
		static void Disable(Component c)
		{
			if (!c.enabledSent) return;
			c.enabledSent = false;
			Send(c, "OnDisable");
		}
		static void ActivateTree(GameObject g)
		{
			foreach (var c in g.components.ToArray()) if (!c.destroyed && g.activeInHierarchy) Awaken(c);
			foreach (var ch in g.transform.children.ToArray()) if (ch.gameObject.activeInHierarchy) ActivateTree(ch.gameObject);
		}
		static void DeactivateTree(GameObject g)
		{
			foreach (var c in g.components.ToArray())
			{
				Disable(c);
				if (c is MonoBehaviour mb) StopCoroutines(mb, r => true);
			}
			foreach (var ch in g.transform.children.ToArray()) DeactivateTree(ch.gameObject);
		}
		internal static void ActiveChanged(GameObject g, bool was)
		{
			if (g.isAsset || deferDepth > 0 || g.destroyed) return;
			bool now = g.activeInHierarchy;
			if (!was && now) ActivateTree(g);
			else if (was && !now) DeactivateTree(g);
		}
		internal static void ParentChanged(GameObject g, bool was) => ActiveChanged(g, was);
		internal static void EnabledChanged(Behaviour b)
		{
			if (b.go == null || b.go.isAsset || deferDepth > 0 || !b.awoken || b.destroyed) return;
			if (b.enabledFlag && b.go.activeInHierarchy && !b.enabledSent) Enable(b);
			else if (!b.enabledFlag) Disable(b);
		}
		static bool Live(Component c) => !c.destroyed && c.enabledSent && c.go.activeInHierarchy;

		// messages
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		internal static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			var key = (type, name, argCount);
			if (methods.TryGetValue(key, out var m)) return m;
			for (var t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(All).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount && !x.IsGenericMethodDefinition);
			return methods[key] = m;
		}
		internal static object Call(Object target, MethodInfo m, object[] args)
		{
			try
			{
				var r = m.Invoke(target, args);
				if (r is IEnumerator e && target is MonoBehaviour mb) StartCoroutine(mb, e, m.Name);
				return r;
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			return null;
		}
		internal static void Send(Object c, string msg)
		{
			var m = FindMethod(c.GetType(), msg, 0);
			if (m != null) Call(c, m, null);
		}
		internal static void SendMessage(GameObject[] targets, string name, object value, SendMessageOptions options)
		{
			bool found = false;
			foreach (var g in targets)
				foreach (var c in g.components.ToArray())
				{
					if (!(c is MonoBehaviour) || c.destroyed) continue;
					var m = FindMethod(c.GetType(), name, 1);
					if (m != null && (value == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(value))) { found = true; Call(c, m, new[] { value }); continue; }
					m = FindMethod(c.GetType(), name, 0);
					if (m != null) { found = true; Call(c, m, null); }
				}
			if (!found && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
		}
		internal static void SendAll(string msg, object arg = null)
		{
			foreach (var c in comps.ToArray())
				if (c is MonoBehaviour && Live(c))
				{
					var m = arg == null ? null : FindMethod(c.GetType(), msg, 1);
					if (m != null) Call(c, m, new[] { arg });
					else if ((m = FindMethod(c.GetType(), msg, 0)) != null) Call(c, m, null);
				}
		}

		// frame loop
		static void RunStarts()
		{
			while (startQueue.Count > 0)
			{
				var list = startQueue.ToArray(); startQueue.Clear();
				foreach (var c in list)
				{
					c.startQueued = false;
					if (c.started || !Live(c)) continue;
					c.started = true;
					Send(c, "Start");
				}
			}
		}
		static void Phase(string msg)
		{
			foreach (var c in comps.ToArray())
			{
				if (!c.started || !Live(c)) continue;
				var m = FindMethod(c.GetType(), msg, 0);
				if (m != null) Call(c, m, null);
			}
		}
		internal static void Frame(float delta)
		{
			Time.frames++;
			// The delta is used as given, with no clamp to a maximum delta time as Unity applies,
			// so one long step moves scaled and unscaled time by its full length.
			Time.udt = delta; Time.dt = delta * Time.scale;
			Time.t += Time.dt; Time.ut += delta; Time.rt += delta;
			Input.NextFrame();
			SceneManager.ProcessPending();
			RunStarts();
			float target = Time.t; int steps = 0;
			// Fixed steps are capped at ten per frame, and the check after the loop then drops any
			// backlog by moving fixedTime up to the frame time; for example, a 0.5 s frame with a
			// 0.02 s step runs 10 FixedUpdates (0.2 s) and skips the other 15. Unity instead
			// bounds catch-up through its maximum delta time.
			while (Time.ft + Time.fdt <= target + 1e-5f && steps++ < 10)
			{
				Time.ft += Time.fdt; Time.inFixed = true;
				try { Phase("FixedUpdate"); Physics.SimulateTriggers(); ResumeWhere(r => r.wait is WaitForFixedUpdate); }
				finally { Time.inFixed = false; }
			}
			if (Time.ft + Time.fdt <= target) Time.ft = target;
			RunStarts();
			Phase("Update");
			RunInvokes();
			ResumeWhere(Ready);
			Phase("LateUpdate");
			endOfFrame = true;
			try { ResumeWhere(r => r.wait is WaitForEndOfFrame && r.frame <= Time.frames); }
			finally { endOfFrame = false; }
			ProcessDestroys();
		}

		// coroutines
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method, Coroutine parent = null)
		{
			if (routine == null) return null;
			if (!owner || !owner.go.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the the game object '" + owner?.name + "' is inactive!"); return null; }
			var co = new Coroutine { owner = owner, routine = routine, method = method };
			if (parent != null) { parent.child = co; co.waiters.Add(parent); }
			routines.Add(co);
			Advance(co);
			return co;
		}
		static void Advance(Coroutine co)
		{
			if (co.stopped || co.done) return;
			if (!co.owner) { Finish(co, false); return; }
			bool more;
			try { more = co.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (co.stopped) return;
			if (!more) { Finish(co, true); return; }
			var y = co.routine.Current;
			co.wait = y; co.frame = Time.frames + 1;
			switch (y)
			{
				case WaitForSeconds w: co.until = Time.time + w.seconds; break;
				case WaitForEndOfFrame _: co.frame = endOfFrame ? Time.frames + 1 : Time.frames; break;
				case Coroutine c: if (c.done || c.stopped) co.wait = null; else c.waiters.Add(co); break;
				case CustomYieldInstruction _: break;
				case IEnumerator e: StartCoroutine(co.owner, e, null, co); break;
			}
		}
		static void Finish(Coroutine co, bool natural)
		{
			co.done = true;
			routines.Remove(co);
			foreach (var w in co.waiters.ToArray())
			{
				if (w.stopped || w.done || !(w.wait == (object)co || w.child == co && w.wait is IEnumerator && !(w.wait is CustomYieldInstruction))) continue;
				if (natural) Advance(w); else { w.wait = null; w.frame = Time.frames + 1; }
			}
		}
		static bool Ready(Coroutine r)
		{
			if (Time.frames < r.frame) return false;
			switch (r.wait)
			{
				case WaitForSeconds _: return Time.time + 1e-4f >= r.until;
				case WaitForEndOfFrame _: case WaitForFixedUpdate _: return false;
				case CustomYieldInstruction c: return !c.keepWaiting;
				case AsyncOperation a: return a.isDone;
				case Coroutine c: return c.done || c.stopped;
				case IEnumerator _: return r.child == null || r.child.done || r.child.stopped;
				default: return true;
			}
		}
		static void ResumeWhere(Func<Coroutine, bool> ready)
		{
			foreach (var r in routines.ToArray())
			{
				if (r.done || r.stopped) continue;
				if (!r.owner) { r.stopped = true; Finish(r, false); continue; }
				if (ready(r)) Advance(r);
			}
		}
		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
		{
			foreach (var r in routines.ToArray())
				if (r.owner == (object)owner && !r.done && !r.stopped && match(r)) Stop(r);
		}
		static void Stop(Coroutine r)
		{
			r.stopped = true;
			if (r.child != null && !r.child.done && r.child.waiters.Contains(r) && r.wait is IEnumerator) Stop(r.child);
			Finish(r, false);
		}

		// invokes
		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat) =>
			invokes.Add(new Invocation { owner = owner, method = method, at = Time.time + time, repeat = repeat });
		internal static void CancelInvoke(MonoBehaviour owner, string method) => invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
		internal static bool IsInvoking(MonoBehaviour owner, string method) => invokes.Any(i => i.owner == (object)owner && (method == null || i.method == method));
		static void RunInvokes()
		{
			foreach (var i in invokes.ToArray())
			{
				if (!invokes.Contains(i)) continue;
				if (!i.owner) { invokes.Remove(i); continue; }
				if (Time.time + 1e-4f < i.at) continue;
				if (i.repeat > 0) i.at += i.repeat; else invokes.Remove(i);
				var m = FindMethod(i.owner.GetType(), i.method, 0);
				if (m != null) Call(i.owner, m, null); else Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
			}
		}

		// destruction
		internal static void QueueDestroy(Object o, float t) => destroyQueue.Add((o, t > 0 ? Time.time + t : float.NegativeInfinity));
		static void ProcessDestroys()
		{
			for (int guard = 0; guard < 100; guard++)
			{
				var due = destroyQueue.Where(d => d.at <= Time.time).ToList();
				if (due.Count == 0) break;
				destroyQueue.RemoveAll(d => d.at <= Time.time);
				foreach (var d in due) if (d.obj) DestroyNow(d.obj);
			}
			objects.RemoveAll(g => g.destroyed);
			comps.RemoveAll(c => c.destroyed);
		}
		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			if ((o as GameObject ?? (o as Component)?.go)?.isAsset == true && assetDepth == 0) { Debug.LogError("Destroying assets is not permitted to avoid data loss."); return; }
			switch (o)
			{
				case GameObject g:
					if (!g.isAsset && g.activeInHierarchy) DeactivateTree(g);
					Kill(g);
					g.transform.parentT?.children.Remove(g.transform);
					break;
				case Transform _: Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); break;
				case Component c:
					Disable(c);
					KillComponent(c);
					c.go.components.Remove(c);
					break;
				default: Send(o, "OnDisable"); Send(o, "OnDestroy"); o.destroyed = true; break;
			}
		}
		static void Kill(GameObject g)
		{
			foreach (var ch in g.transform.children.ToArray()) Kill(ch.gameObject);
			foreach (var c in g.components.ToArray()) KillComponent(c);
			g.destroyed = true;
		}
		static void KillComponent(Component c)
		{
			if (c.destroyed) return;
			if (c is MonoBehaviour mb) { StopCoroutines(mb, r => true); CancelInvoke(mb, null); }
			if (c.awoken) Send(c, "OnDestroy");
			c.destroyed = true;
		}
		internal static void DontDestroy(Object target)
		{
			var g = target as GameObject ?? (target as Component)?.gameObject;
			// Any object's whole root is moved to the don't-destroy scene here, even when the
			// target is a child; Unity only accepts root objects, or components on them, and warns
			// otherwise.
			if (g != null && !g.isAsset) g.transform.root.gameObject.sceneHandle = SceneManager.DontDestroyHandle;
		}
		internal static Scene SceneOf(GameObject g) => SceneManager.ByHandle(g.transform.root.gameObject.sceneHandle);

		// cloning
		internal static Object Clone(Object original, Transform parent, bool worldSpace, (Vector3 pos, Quaternion rot)? pose)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			if (!(original is GameObject) && !(original is Component))
			{
				var copy = original is ScriptableObject ? (Object)Activator.CreateInstance(original.GetType(), true) : original.ShallowCopy();
				if (original is ScriptableObject) { CopyFields(original, copy, new Dictionary<Object, Object>(), 0); Send(copy, "Awake"); Send(copy, "OnEnable"); }
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var src = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			BeginDefer();
			GameObject root;
			try
			{
				root = CloneTree(src, map);
				foreach (var p in map.ToArray()) if (p.Key is Component sc && !(sc is Transform)) CopyFields(sc, p.Value, map, 0);
				root.name = src.name + "(Clone)";
				var t = root.transform;
				if (pose != null) { t.SetParent(parent, false); t.position = pose.Value.pos; t.rotation = pose.Value.rot; }
				else if (parent != null && !worldSpace) t.SetParent(parent, false);
				else { t.localPosition = src.transform.position; t.localRotation = src.transform.rotation; t.localScale = src.transform.lossyScale; if (parent != null) t.SetParent(parent, true); }
			}
			finally { EndDefer(); }
			return original is Component oc ? map[oc] : root;
		}
		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			var g = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
			g.tag = src.tag; g.layer = src.layer; g.isStatic = src.isStatic; g.hideFlags = src.hideFlags;
			if (!src.activeSelf) g.SetActive(false);
			map[src] = g; map[src.transform] = g.transform;
			g.transform.CopyLocal(src.transform);
			if (src.transform is RectTransform srt) ((RectTransform)g.transform).CopyRect(srt);
			foreach (var c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				var d = (Component)Activator.CreateInstance(c.GetType(), true);
				Attach(d, g);
				if (c is Behaviour b) ((Behaviour)d).enabledFlag = b.enabledFlag;
				map[c] = d;
			}
			foreach (var ch in src.transform.children)
			{
				var cg = CloneTree(ch.gameObject, map);
				cg.transform.parentT = g.transform;
				g.transform.children.Add(cg.transform);
			}
			return g;
		}
		static readonly Assembly engine = typeof(Object).Assembly;
		static readonly HashSet<Type> baseTypes = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(ScriptableObject), typeof(object) };
		internal static bool Serialized(FieldInfo f) =>
			!f.IsStatic && !f.IsLiteral && !f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0 && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
		internal static IEnumerable<FieldInfo> Fields(Type type, bool all)
		{
			var levels = new List<Type>();
			for (var t = type; t != null && !baseTypes.Contains(t); t = t.BaseType) levels.Insert(0, t);
			return levels.SelectMany(t => t.GetFields(All).Where(f => all ? !f.IsStatic && !f.IsLiteral : Serialized(f)));
		}
		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
		{
			bool all = src.GetType().Assembly == engine;
			foreach (var f in Fields(src.GetType(), all))
			{
				if (!all && !SerializableType(f.FieldType)) continue;
				f.SetValue(dst, CloneValue(f.GetValue(src), map, depth, all));
			}
		}
		internal static bool SerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return SerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
			if (t.Assembly == engine) return true;
			return !t.IsInterface && !t.IsAbstract && (t.Attributes & TypeAttributes.Serializable) != 0 && !(t.Namespace ?? "").StartsWith("System");
		}
		static object CloneValue(object v, Dictionary<Object, Object> map, int depth, bool all)
		{
			switch (v)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out var m) ? m : o;
				case string _: return v;
				case Delegate d:
					if (d.GetInvocationList().Length == 1)
						return d.Target is Object t && map.TryGetValue(t, out var mt) ? Delegate.CreateDelegate(d.GetType(), mt, d.Method) : d;
					return Delegate.Combine(d.GetInvocationList().Select(x => (Delegate)CloneValue(x, map, depth, all)).ToArray());
				case Array a:
					var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) na.SetValue(CloneValue(a.GetValue(i), map, depth + 1, all), i);
					return na;
			}
			var type = v.GetType();
			// Past nesting depth 8, the original object is handed to the clone as a shared
			// reference instead of being copied, which differs from Unity's serializer, where
			// over-deep nesting is cut off rather than shared.
			if (type.IsPrimitive || type.IsEnum || depth > 8) return v;
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(type);
				foreach (var x in (IList)v) list.Add(CloneValue(x, map, depth + 1, all));
				return list;
			}
			if ((type.Namespace ?? "").StartsWith("System"))
			{
				if (type.IsValueType || !(v is IEnumerable)) return v;
				try { return Activator.CreateInstance(type, v); } catch { return v; }
			}
			if (type.IsValueType && type.Assembly == engine) return v;
			var copy = RuntimeHelpers.GetUninitializedObject(type);
			bool allFields = type.Assembly == engine;
			foreach (var f in Fields(type, allFields)) f.SetValue(copy, CloneValue(f.GetValue(v), map, depth + 1, allFields));
			return copy;
		}
	}
}
