// Stands in for Plugin.CurrentActivity: keeps the activity the Android head hands over.
using System;

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        object Activity { get; set; }
        void Init(object activity, object bundle);
    }

    public class CurrentActivityImplementation : ICurrentActivity
    {
        public object Activity { get; set; }

        public void Init(object activity, object bundle)
        {
            // Only stores it; later activities are not tracked.
            Activity = activity;
        }
    }

    public static class CrossCurrentActivity
    {
        static readonly Lazy<ICurrentActivity> _implementation = new Lazy<ICurrentActivity>(() => new CurrentActivityImplementation());

        public static ICurrentActivity Current => _implementation.Value;
    }
}
