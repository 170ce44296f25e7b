/*
 * Command-line front end for the item search. With no arguments it prints the number, name and
 * Description text of each StockListing value. With one ID it calls SearchByItemID, and with
 * several it calls SearchByItemIDs. It then prints each returned item, or a message for a failed
 * or empty search.
 */
using System;
using System.ComponentModel;
using System.Linq;
using CsvCount_ES;
using StockListingRelatedCode;

namespace Example
{
    /// <summary>
    /// Given item IDs, searches them in Elasticsearch; given none, lists the StockListing codes.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                foreach (StockListing listing in Enum.GetValues(typeof(StockListing)))
                {
                    // A listing without a Description attribute gets null from FirstOrDefault and
                    // prints an empty third column.
                    var description = typeof(StockListing).GetField(listing.ToString())
                        .GetCustomAttributes(typeof(DescriptionAttribute), false).Cast<DescriptionAttribute>().FirstOrDefault();
                    Console.WriteLine("{0,3} {1} {2}", (int)listing, listing, description == null ? "" : description.Description);
                }
                return;
            }
            Item[] items;
            if (args.Length == 1)
            {
                var item = ESItemAccess.SearchByItemID(args[0]);
                // SearchByItemID's null becomes an empty array here, so with one argument "No item
                // found." is printed and only the several-ID search can print "The search
                // failed.".
                items = item == null ? new Item[0] : new[] { item };
            }
            else
                items = ESItemAccess.SearchByItemIDs(args.ToList());
            if (items == null)
                Console.WriteLine("The search failed.");
            else if (items.Length == 0)
                Console.WriteLine("No item found.");
            else
                foreach (var item in items)
                    Console.WriteLine("Item {0}, duplication ID {1}", item.ItemID, item.DuplicationID ?? "(none)");
        }
    }
}
