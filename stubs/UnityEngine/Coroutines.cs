// Stand-in for the Unity engine's coroutine types: Coroutine, WaitForSeconds and AsyncOperation (the handle of LoadLevelAsync). Engine steps them each frame.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_Method;
		internal Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Wait;
		internal float m_ResumeAt;
		internal int m_StartFrame;
		internal bool m_Done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string method)
		{
			m_Owner = owner;
			m_Routine = routine;
			m_Method = method;
			m_Stack.Push(routine);
			m_StartFrame = Time.frameCount;
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_IsDone;

		/// <summary>
		/// Unity's AsyncOperation also reports progress and more; here only isDone is kept.
		/// </summary>
		public bool isDone { get { return m_IsDone; } }
	}
}
