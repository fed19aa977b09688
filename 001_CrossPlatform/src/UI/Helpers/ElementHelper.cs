/*
 * Walks an element tree depth first, running the action on every descendant of type TElement and,
 * when asked, on the root too. Each layout it visits also gets a ChildAdded handler, so children
 * added later are walked the same way.
 */
using System;
using CrossPlatform.Extensions;
using Xamarin.Forms;

namespace CrossPlatform.UI.Helpers
{
    public static class ElementHelper
    {
        public static void ApplyToAllNested<TElement>(Element view, Action<TElement> action, bool applyToRoot) where TElement : View
        {
            if (view == null)
            {
                StringExtensions.LogInfo("null");
                return;
            }

            StringExtensions.LogInfo($"attempting to match {view.GetType().Name}");

            // applyToRoot governs only the starting element; recursive calls pass true, so every
            // matching descendant is acted on.
            if (view is TElement element && applyToRoot)
            {
                StringExtensions.LogInfo("matching view found");
                action.Invoke(element);
            }

            var layout = view as Layout;

            if (layout != null)
            {
                StringExtensions.LogInfo($"searching children of {view.GetType().Name}");

                foreach (Element e in layout.Children)
                {
                    ApplyToAllNested(e, action, true);
                }

                layout.ChildAdded += (s, e) =>
                {
                    StringExtensions.LogInfo("child added");
                    ApplyToAllNested(e.Element, action, true);
                };
            }
        }
    }
}
