// Stand-in for Syncfusion.DataSource.Portable: the grouping description a list view applies to
// its items (DataSource.GroupDescriptors) and the groups it produces (GroupResult).
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Syncfusion.DataSource.Extensions;

namespace Syncfusion.DataSource
{
    public class GroupDescriptor
    {
        public GroupDescriptor() { }
        public GroupDescriptor(string propertyName) => PropertyName = propertyName;

        /// <summary>Name of the item property whose value is the group key.</summary>
        public string PropertyName { get; set; }

        public object GetKey(object item) => item?.GetType().GetProperty(PropertyName)?.GetValue(item);
    }

    public class DataSource
    {
        /// <summary>Watch CollectionChanged to regroup when descriptors are added or removed.</summary>
        public ObservableCollection<GroupDescriptor> GroupDescriptors { get; } = new ObservableCollection<GroupDescriptor>();

        /// <summary>
        /// Groups the items by the first descriptor's key, groups in order of first appearance and
        /// items in their original order; null when there is no descriptor.
        /// </summary>
        public IList<GroupResult> Group(IEnumerable items)
        {
            var descriptor = GroupDescriptors.FirstOrDefault();
            if (descriptor == null)
                return null;
            return (items ?? new object[0]).Cast<object>()
                .GroupBy(descriptor.GetKey)
                .Select(g => new GroupResult(g.Key, g.ToList()))
                .ToList();
        }
    }
}

namespace Syncfusion.DataSource.Extensions
{
    public class GroupResult
    {
        public GroupResult(object key, IList items)
        {
            Key = key;
            Items = items;
        }

        public object Key { get; }
        public IList Items { get; }
        public int Count => Items.Count;

        public override string ToString() => Key?.ToString();
    }
}
