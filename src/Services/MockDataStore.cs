/*
 * Keeps Item objects in a private in-memory list and serves the IDataStore<Item> calls from it.
 * The list starts with six sample items, each with a fresh Guid id. Each operation completes
 * synchronously, and every write reports true whether or not an item matched.
 */
using PetanqueCalendriers.Models;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PetanqueCalendriers.Services
{ 
    public class MockDataStore : IDataStore<Item>
    {
        List<Item> items;

        public MockDataStore()
        {
            items = new List<Item>();
            var mockItems = new List<Item>
            {
                new Item { Id = System.Guid.NewGuid().ToString(), Text = "First item", Description="This is an item description." },
                new Item { Id = System.Guid.NewGuid().ToString(), Text = "Second item", Description="This is an item description." },
                new Item { Id = System.Guid.NewGuid().ToString(), Text = "Third item", Description="This is an item description." },
                new Item { Id = System.Guid.NewGuid().ToString(), Text = "Fourth item", Description="This is an item description." },
                new Item { Id = System.Guid.NewGuid().ToString(), Text = "Fifth item", Description="This is an item description." },
                new Item { Id = System.Guid.NewGuid().ToString(), Text = "Sixth item", Description="This is an item description." },
            };

            foreach (var item in mockItems)
            {
                items.Add(item);
            }
        }

        public async Task<bool> AddItemAsync(Item item)
        {
            items.Add(item);

            return await Task.FromResult(true);
        }

        public async Task<bool> UpdateItemAsync(Item item)
        {
            // Update removes the first item with the same id and appends the new one, so the item
            // moves to the end. With no match, Remove(null) removes nothing and the call acts as
            // an add.
            var _item = items.Where((Item arg) => arg.Id == item.Id).FirstOrDefault();
            items.Remove(_item);
            items.Add(item);

            return await Task.FromResult(true);
        }

        public async Task<bool> DeleteItemAsync(string id)
        {
            // A missing id leaves the list unchanged.
            var _item = items.Where((Item arg) => arg.Id == id).FirstOrDefault();
            items.Remove(_item);

            return await Task.FromResult(true);
        }

        public async Task<Item> GetItemAsync(string id)
        {
            return await Task.FromResult(items.FirstOrDefault(s => s.Id == id));
        }

        public async Task<IEnumerable<Item>> GetItemsAsync(bool forceRefresh = false)
        {
            // Returns the live list itself, not a copy, so later adds show up in it; forceRefresh
            // has no effect.
            return await Task.FromResult(items);
        }
    }
}
