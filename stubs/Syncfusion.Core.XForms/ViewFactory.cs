// Stand-in for Syncfusion.Core.XForms plumbing shared by the control stand-ins: template
// instantiation and main-thread marshalling.
using System;
using Xamarin.Forms;

namespace Syncfusion.XForms.Internals
{
    public static class ViewFactory
    {
        /// <summary>
        /// Creates the view for one item from a DataTemplate or DataTemplateSelector; a ViewCell's
        /// View is taken out of the cell. The item becomes the BindingContext unless inherit is
        /// true (the view then takes its parent's context).
        /// </summary>
        public static View Create(DataTemplate template, object item, BindableObject container, bool inherit = false)
        {
            if (template is DataTemplateSelector selector)
                template = selector.SelectTemplate(item, container);
            var content = template?.CreateContent();
            var view = content is ViewCell cell ? cell.View : content as View;
            view = view ?? new Label { Text = item?.ToString() };
            if (!inherit)
                view.BindingContext = item;
            return view;
        }

        /// <summary>Runs the action now on the main thread, or queues it there from another thread.</summary>
        public static void OnMainThread(Action action)
        {
            bool queue;
            try { queue = Device.IsInvokeRequired; }
            catch (InvalidOperationException) { queue = false; } // no platform services set up yet
            if (queue)
                Device.BeginInvokeOnMainThread(action);
            else
                action();
        }
    }
}
