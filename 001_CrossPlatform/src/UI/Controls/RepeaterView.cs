/*
 * Repeats ItemTemplate for each item of ItemsSource in a StackLayout, with the item as the view's
 * BindingContext. The children are rebuilt whenever ItemsSource or ItemTemplate is set and
 * whenever a collection that reports its changes changes. ItemAdded is raised for each view made.
 */
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace CrossPlatform.UI.Controls
{
    /// <summary>
    /// Signature of handlers called when a repeater view adds an item.
    /// </summary>
    public delegate void RepeaterViewItemAddedEventHandler(object sender, RepeaterViewItemAddedEventArgs args);

    public class RepeaterView : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RepeaterView), null,
                                                                                              propertyChanged: OnItemsSourceChanged);
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(RepeaterView), null,
                                                                                               propertyChanged: OnItemTemplateChanged);

        public event RepeaterViewItemAddedEventHandler ItemAdded;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var self = (RepeaterView)bindable;
            if (oldValue is INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= self.OnCollectionChanged;
            }
            if (newValue is INotifyCollectionChanged newCollection)
            {
                newCollection.CollectionChanged += self.OnCollectionChanged;
            }
            self.Populate();
        }

        private static void OnItemTemplateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((RepeaterView)bindable).Populate();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Populate();
        }

        private void Populate()
        {
            Children.Clear();
            // The template and the items may be set in either order; nothing is made until both are.
            if (ItemsSource == null || ItemTemplate == null)
            {
                return;
            }

            foreach (var item in ItemsSource)
            {
                // CreateContent also picks the template of a DataTemplateSelector.
                var view = (View)ItemTemplate.CreateContent(item, this);
                view.BindingContext = item;
                Children.Add(view);
                ItemAdded?.Invoke(this, new RepeaterViewItemAddedEventArgs(view, item));
            }
        }
    }
}
