/*
 * Plain record of an id, a text and a description, as MockDataStore stores them.
 */
namespace PetanqueCalendriers.Models
{
    public class Item
    {
        public string Id { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }
    }
}
