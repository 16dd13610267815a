/*
 * Keeps a list of rule item records that starts empty, so batches can be appended without a null
 * check.
 */
using System.Collections.Generic;
using log4net;
using log4net.Config;

namespace VELLABEX.Domain.PU6.BLL
{
    public class PackingRuleSet
    {
        public List<ItemDataFromPU6vsPU3Rule> Items { get; set; }

        public PackingRuleSet()
        {
            Items = new List<ItemDataFromPU6vsPU3Rule>();
        }

        public void AddItemData(List<ItemDataFromPU6vsPU3Rule> itemData)
        {
            // A null batch is skipped silently, leaving Items unchanged instead of throwing.
            if (itemData != null)
            {
                Items.AddRange(itemData);
            }
        }
    }
}
