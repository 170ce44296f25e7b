/*
 * Looks up Item documents by ItemID with query_string phrase queries through the inherited
 * ESAccess.Search. It also defines the NullValue placeholder that ESAccess maps back to a null
 * DuplicationID. Both lookups log any exception and return null.
 */
using Nest;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CsvCount_ES
{
    public class ESItemAccess : ESAccess
    {
        public const string NullValue = "空空";

        public static Item SearchByItemID(string id)
        {
            // The id is quoted as a phrase, as in SearchByItemIDs; only the first hit is kept.
            var searchQuery = new SearchDescriptor<Item>().Size(1)
                .Query(q => q.Bool(b => b.Must(m => m.QueryString(qs => qs.DefaultField(f => f.ItemID).Query("\"" + id + "\"")))));
            Item item;
            try
            {
                item = SearchTop<Item>(searchQuery);
            }
            catch (Exception ex)
            {
                LogService.WriteError(string.Format("ES SearchByItemID Fail:{0} ItemID:{1}", ex.ToString(), id));
                item = null;
            }
            return item;
        }

        public static Item[] SearchByItemIDs(List<string> itemIds)
        {
            Item[] items;
            try
            {
                // Each id becomes its own quoted phrase, e.g. ["A1","B2"] gives "A1" "B2". The
                // query_string default OR operator then matches any of them, and no more than 1000
                // hits are returned.
                var searchQuery = new SearchDescriptor<Item>().Size(1000)
                    .Query(q => q.Bool(b =>
                        b.Must(m =>
                            m.QueryString(qs => qs.DefaultField(f => f.ItemID).Query("\"" + string.Join("\" \"", itemIds) + "\"")))));

                // Null means the search failed; an empty array means no id matched.
                items = Search<Item>(searchQuery);
            }
            catch (Exception ex)
            {
                LogService.WriteError(string.Format("ES SearchByItemIDs Fail:{0}", ex.ToString() + string.Join("\" \"", itemIds)));
                items = null;
            }
            return items;
        }
    }
}
