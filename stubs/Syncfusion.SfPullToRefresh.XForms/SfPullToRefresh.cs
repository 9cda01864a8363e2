// Stands in for Syncfusion.SfPullToRefresh.XForms' SfPullToRefresh: a RefreshView around PullableContent.
using System;
using Xamarin.Forms;

namespace Syncfusion.SfPullToRefresh.XForms
{
    public class SfPullToRefresh : RefreshView
    {
        public static readonly BindableProperty PullableContentProperty = BindableProperty.Create(nameof(PullableContent), typeof(View), typeof(SfPullToRefresh), null,
            propertyChanged: (b, o, n) => ((RefreshView)b).Content = (View)n);

        public SfPullToRefresh()
        {
            base.Refreshing += (s, e) => Refreshing?.Invoke(this, new RefreshingEventArgs());
        }

        public View PullableContent { get => (View)GetValue(PullableContentProperty); set => SetValue(PullableContentProperty, value); }

        public new event EventHandler<RefreshingEventArgs> Refreshing;
    }

    public class RefreshingEventArgs : EventArgs
    {
        /// <summary>
        /// The stub never reads Refreshed after raising the event, so setting it does not end the
        /// refresh, as it does in Syncfusion's control.
        /// </summary>
        public bool Refreshed { get; set; } = true;
    }
}
