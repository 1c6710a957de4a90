// Stand-in for UnityEngine (the Unity engine, not rebuilt): script components, coroutines and delayed invokes.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public static void print(object message) => Debug.Log(message);

		public Coroutine StartCoroutine(IEnumerator routine) => Runtime.StartCoroutine(this, routine, null);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			// an overloaded coroutine is picked by the type of the value
			var m = (value == null ? null : System.Linq.Enumerable.FirstOrDefault(GetType().GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic),
				x => x.Name == methodName && x.GetParameters().Length == 1 && x.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
				?? Runtime.FindMethod(GetType(), methodName, value == null ? 0 : 1) ?? Runtime.FindMethod(GetType(), methodName, 1);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var args = m.GetParameters().Length == 0 ? null : new[] { value };
			return Runtime.StartCoroutine(this, (IEnumerator)m.Invoke(this, args), methodName);
		}
		public void StopCoroutine(IEnumerator routine) => Runtime.StopCoroutines(this, c => c.routine == routine);
		public void StopCoroutine(Coroutine routine) => Runtime.StopCoroutines(this, c => c == routine);
		public void StopCoroutine(string methodName) => Runtime.StopCoroutines(this, c => c.method == methodName);
		public void StopAllCoroutines() => Runtime.StopCoroutines(this, c => true);

		public void Invoke(string methodName, float time) => Runtime.AddInvoke(this, methodName, time, -1f);
		public void InvokeRepeating(string methodName, float time, float repeatRate) => Runtime.AddInvoke(this, methodName, time, repeatRate);
		public void CancelInvoke() => Runtime.CancelInvoke(this, null);
		public void CancelInvoke(string methodName) => Runtime.CancelInvoke(this, methodName);
		public bool IsInvoking() => Runtime.IsInvoking(this, null);
		public bool IsInvoking(string methodName) => Runtime.IsInvoking(this, methodName);
	}

	public class YieldInstruction { }
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string method;
		internal Coroutine child;
		internal readonly System.Collections.Generic.List<Coroutine> waiters = new System.Collections.Generic.List<Coroutine>();
		internal bool done, stopped;
		internal object wait;
		internal int frame;
		internal float until;
	}
	public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float until;
		public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
		public override bool keepWaiting => Time.realtimeSinceStartup < until;
	}
	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly System.Func<bool> predicate;
		public WaitUntil(System.Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => !predicate();
	}
	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly System.Func<bool> predicate;
		public WaitWhile(System.Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => predicate();
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool doneFlag;
		internal float progressValue;
		public bool isDone => doneFlag;
		public float progress => progressValue;
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
		public event System.Action<AsyncOperation> completed;
		internal void Complete() { doneFlag = true; progressValue = 1f; completed?.Invoke(this); }
	}

	public class WWW : CustomYieldInstruction, System.IDisposable
	{
		/// <summary>
		/// The whole download or file read finishes inside this constructor, with a ten-second HTTP
		/// timeout, so isDone is true at once. In Unity, WWW runs asynchronously and isDone stays
		/// false until the transfer ends.
		/// </summary>
		public WWW(string url)
		{
			try
			{
				if (url.StartsWith("http://") || url.StartsWith("https://"))
					using (var http = new System.Net.Http.HttpClient { Timeout = System.TimeSpan.FromSeconds(10) }) bytes = http.GetByteArrayAsync(url).GetAwaiter().GetResult();
				else
					bytes = System.IO.File.ReadAllBytes(url.StartsWith("file://") ? new System.Uri(url).LocalPath : url);
			}
			catch (System.Exception e) { error = e.Message; bytes = new byte[0]; }
		}
		public byte[] bytes { get; }
		public string error { get; }
		public string text => System.Text.Encoding.UTF8.GetString(bytes);
		public bool isDone => true;
		public float progress => 1f;
		public override bool keepWaiting => false;
		public void Dispose() { }
	}
}
