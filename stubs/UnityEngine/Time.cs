// Stand-in for the Unity engine's API: Time (simulated, advanced by Engine.Frame).
namespace UnityEngine
{
	public static class Time
	{
		internal static double _time, _unscaled, _levelStart;
		internal static float _delta, _unscaledDelta;
		internal static bool _inFixed;
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static float time { get { return (float)_time; } }
		public static float deltaTime { get { return _inFixed ? fixedDeltaTime : _delta; } }
		public static float realtimeSinceStartup { get { return (float)_unscaled; } }
		public static float timeSinceLevelLoad { get { return (float)(_time - _levelStart); } }
		public static int frameCount { get; internal set; }
	}
}
