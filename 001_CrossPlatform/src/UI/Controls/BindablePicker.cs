/*
 * Extends the picker so that a list of objects and the chosen object can be bound, instead of
 * strings and an index. When the list or the display member changes, loadItemsAndSetSelected
 * rebuilds the text rows, one per item, from the named property or from ToString. It then
 * reselects the row whose object is the current selection. A user's choice flows back the other
 * way: the index handler reads the object at that index into SelectedItem. The disableEvents flag
 * is shared by the rebuild and the index handler, and it stops the rebuild's own index resets from
 * clearing the selection.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;

namespace CrossPlatform.UI.Controls
{
    public class BindablePicker : Picker
    {
        /// <summary>
        /// This is true only while loadItemsAndSetSelected refills the rows, so
        /// OnSelectedIndexChanged ignores the index changes that the refill causes.
        /// </summary>
        private bool disableEvents;

        /// <summary>
        /// The binding is two-way by default, so an item picked by the user is written back to the
        /// bound source.
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(
            propertyName: "SelectedItem",
            returnType: typeof(object),
            declaringType: typeof(BindablePicker),
            defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: OnSelectedItemChanged);
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            propertyName: "ItemsSource",
            returnType: typeof(IEnumerable),
            declaringType: typeof(BindablePicker),
            defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: OnItemsSourceChanged);
        public static readonly BindableProperty DisplayMemberPathProperty = BindableProperty.Create(
            propertyName: nameof(DisplayMemberPath),
            returnType: typeof(string),
            declaringType: typeof(BindablePicker),
            defaultValue: default(string),
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: OnDisplayMemberPathChanged);
        /// <summary>
        /// The value is stored as IEnumerable but read through an IList cast, so a bound source
        /// that does not implement IList makes this getter throw.
        /// </summary>
        public IList ItemsSource
        {
            get => (IList)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }
        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set
            {
                SetValue(SelectedItemProperty, value);

                // Setting null leaves the index alone. Otherwise Contains and IndexOf locate the
                // object: with items [A, B, C], selecting B gives index 1, and an object not in
                // the list gives -1.
                if (ItemsSource != null && SelectedItem != null)
                {
                    if (ItemsSource.Contains(SelectedItem))
                    {
                        SelectedIndex = ItemsSource.IndexOf(SelectedItem);
                    }
                    else
                    {
                        SelectedIndex = -1;
                    }
                }
            }
        }
        public string DisplayMemberPath
        {
            get => (string)GetValue(DisplayMemberPathProperty);
            set => SetValue(DisplayMemberPathProperty, value);
        }

        public BindablePicker()
        {
            SelectedIndexChanged += OnSelectedIndexChanged;
        }

        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            if (disableEvents)
            {
                return;
            }
            // -1 means no row is chosen, so the selection is cleared instead of indexing the list.
            if (SelectedIndex == -1)
            {
                SelectedItem = null;
            }
            else
            {
                // This works because the rebuild adds exactly one row per item, in list order, so
                // a row index is also the item's index.
                SelectedItem = ItemsSource[SelectedIndex];
            }
        }

        /// <summary>
        /// Reassigns through the property setter so that its Contains and IndexOf sync runs. It
        /// then walks the list comparing by reference, because item is typed object, and stops at
        /// the first match.
        /// </summary>
        private static void OnSelectedItemChanged(BindableObject bindable, object oldValue, object newValue)
        {
            BindablePicker p = (BindablePicker)bindable;
            p.SelectedItem = newValue;
            if (p.ItemsSource != null && p.SelectedItem != null)
            {
                int index = 0;
                foreach (var item in p.ItemsSource)
                {
                    if (item == p.SelectedItem)
                    {
                        p.SelectedIndex = index;
                        break;
                    }
                    index++;
                }
            }
        }

        private static void OnDisplayMemberPathChanged(BindableObject bindable, object oldValue, object newValue)
        {
            BindablePicker p = (BindablePicker)bindable;
            p.DisplayMemberPath = (string)newValue;
            loadItemsAndSetSelected(bindable);
        }

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            BindablePicker p = (BindablePicker)bindable;
            p.ItemsSource = (IList)newValue;
            loadItemsAndSetSelected(bindable);
        }

        /// <summary>
        /// Rebuilds every row from ItemsSource and restores the selected row. The rows mirror the
        /// list order, which OnSelectedIndexChanged depends on.
        /// </summary>
        private static void loadItemsAndSetSelected(BindableObject bindable)
        {
            BindablePicker picker = (BindablePicker)bindable;
            if (picker.ItemsSource != null)
            {
                // The flag is set before the index reset and the clear, so that these do not write
                // null into SelectedItem.
                picker.disableEvents = true;
                picker.SelectedIndex = -1;
                picker.Items.Clear();
                int index = 0;
                foreach (var item in picker.ItemsSource)
                {
                    string textItem = string.Empty;

                    if (picker.DisplayMemberPath != null)
                    {
                        // The property name is matched ignoring case, so "name" finds Name. A null
                        // property value gives an empty row, and a name that matches no property
                        // falls back to ToString.
                        var prop = item.GetType().GetRuntimeProperties()
                            .FirstOrDefault(p => string.Equals(p.Name,
                            picker.DisplayMemberPath,
                            StringComparison.OrdinalIgnoreCase));
                        if (prop != null)
                        {
                            textItem = prop.GetValue(item)?.ToString() ?? string.Empty;
                        }
                        else
                        {
                            textItem = item.ToString();
                        }
                    }
                    else
                    {
                        textItem = item.ToString();
                    }

                    picker.Items.Add(textItem);

                    if (picker.SelectedItem != null)
                    {
                        // This is a reference comparison, so an equal but distinct object does not
                        // reselect a row.
                        if (picker.SelectedItem == item)
                        {
                            picker.SelectedIndex = index;
                        }
                    }
                    index++;
                }
                picker.disableEvents = false;
            }
            else
            {
                // A null source empties the rows but leaves SelectedItem as it is.
                picker.Items.Clear();
            }
        }
    }
}
