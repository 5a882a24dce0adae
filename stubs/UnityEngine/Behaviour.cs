// Stand-in for UnityEngine.Behaviour (Unity engine): a component that can be switched on and off (OnEnable/OnDisable).
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool enabledSelf = true;
		internal bool awoken;
		internal bool started;
		internal bool enableSent;

		public bool enabled
		{
			get { return enabledSelf; }
			set
			{
				if (enabledSelf == value)
					return;
				enabledSelf = value;
				EngineHost.EnabledChanged(this);
			}
		}
	}
}
