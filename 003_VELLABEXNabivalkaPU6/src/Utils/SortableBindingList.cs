/*
 * Gives a bound grid column-click sorting. ApplySortCore orders the inner Items by the chosen
 * property's value and puts them back in that order. It then records the property and direction
 * that the *Core overrides report, and raises a single Reset notification.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VELLABEX.Nabivalka.PU6.Utils
{
    /// <summary>
    /// BindingList, который сортируется по щелчку на заголовке столбца таблицы
    /// </summary>
    public class SortableBindingList<T> : BindingList<T>
    {
        private bool isSorted;
        private PropertyDescriptor sortProperty;
        private ListSortDirection sortDirection;

        public SortableBindingList()
        {
        }

        public SortableBindingList(IList<T> list) : base(list)
        {
        }

        protected override bool SupportsSortingCore => true;
        protected override bool IsSortedCore => isSorted;
        protected override PropertyDescriptor SortPropertyCore => sortProperty;
        protected override ListSortDirection SortDirectionCore => sortDirection;

        protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
        {
            // Values are compared as objects with the default comparer. OrderBy is stable, so rows
            // with equal values keep their previous relative order.
            var sorted = direction == ListSortDirection.Ascending
                ? Items.OrderBy(item => prop.GetValue(item)).ToList()
                : Items.OrderByDescending(item => prop.GetValue(item)).ToList();
            // Writing to Items directly bypasses BindingList's per-item events; the one Reset
            // below makes the grid reread the whole list.
            Items.Clear();
            foreach (var item in sorted)
                Items.Add(item);
            sortProperty = prop;
            sortDirection = direction;
            isSorted = true;
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        /// <summary>
        /// Only the sort state is cleared; the rows stay in their last sorted order.
        /// </summary>
        protected override void RemoveSortCore()
        {
            isSorted = false;
            sortProperty = null;
        }
    }
}
