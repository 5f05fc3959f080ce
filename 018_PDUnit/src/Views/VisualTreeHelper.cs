/*
 * Walks a Xamarin.Forms element tree by reflection, reading properties named Content, Children or
 * TemplatedItems at runtime instead of using typed layout APIs. FindVisualChildren recurses
 * depth-first and collects every descendant of type T into one list shared by all levels. It can
 * also keep only elements that some field of a given parent holds. CommitAll uses it to find each
 * IValueValidChecker under an element and call CommitValues on it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;


namespace PDUnit.Views
{
    public static class VisualTreeHelper
    {
        public static void CommitAll(this VisualElement whereSearch)
        {
            // With a null parent the field filter is off, so every IValueValidChecker in the tree
            // is committed.
            foreach (IValueValidChecker child in FindVisualChildren<IValueValidChecker>(null, whereSearch, null, null))
            {
                child.CommitValues();
            }
        }

        public static List<T> FindVisualChildren<T>(this VisualElement parentElement, VisualElement whereSearch, string containsStringName = null, List<T> result = null)
        {
            result = result ?? new List<T>();
            try
            {
                IEnumerable<PropertyInfo> props = whereSearch.GetType().GetRuntimeProperties();
                PropertyInfo contentProperty = props.FirstOrDefault(w => w.Name == "Content");
                PropertyInfo childrenProperty = props.FirstOrDefault(w => w.Name == "Children");
                PropertyInfo templatedItemsProperty = props.FirstOrDefault(w => w.Name == "TemplatedItems");

                // Children is preferred over TemplatedItems, and an element with neither is
                // searched through its single Content value.
                if (childrenProperty == null)
                {
                    childrenProperty = templatedItemsProperty;
                }
                if (childrenProperty == null)
                {
                    if (contentProperty != null)
                    {
                        VisualElement e = contentProperty.GetValue(whereSearch) as VisualElement;
                        if (e != null)
                        {
                            FindVisualChildren<T>(parentElement, e, containsStringName, result);
                        }
                    }
                    return result;
                }
                // If this value is not enumerable, the exception lands in the catch below, which
                // returns what has been collected so far.
                foreach (var elem in childrenProperty.GetValue(whereSearch) as IEnumerable)
                {
                    var el = elem;
                    // Cells are unwrapped to their View so that list rows are searched as well.
                    if (el is ViewCell)
                    {
                        el = (el as ViewCell).View;
                    }
                    if (el is VisualElement)
                    {
                        FindVisualChildren<T>(parentElement, el as VisualElement, containsStringName, result);
                    }
                    if (el is T)
                    {
                        if (parentElement != null && !string.IsNullOrEmpty(containsStringName))
                        {
                            bool found = false;
                            // Field names are matched case-insensitively by substring, so "entry"
                            // matches "_nameEntry". The value must be the same object reference as
                            // the element.
                            foreach (FieldInfo f in parentElement.GetType().GetRuntimeFields().Where(w => w.Name.ToLower().Contains(containsStringName.ToLower())).ToList())
                            {
                                object v = f.GetValue(parentElement);
                                if (v is T && v == el)
                                {
                                    found = true;
                                    break;
                                }
                            }
                            if (!found)
                            {
                                continue;
                            }
                        }
                        // Inserting at index 0 after recursing puts later siblings first and each
                        // element before its own descendants. For siblings A (containing a1) and
                        // B, the result is [B, A, a1].
                        result.Insert(0, (T)el);
                    }
                }
                return result;
            }
            catch
            {
                return result;
            }
        }
    }
}
