/*
 * Wraps the item lines of an invoice; items is null until assigned.
 */
using System.Collections.Generic;

namespace ZenleRix.request
{
    public class Detail
    {
        public List<Item> items; 

    }
}
