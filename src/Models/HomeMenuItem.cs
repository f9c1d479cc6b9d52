/*
 * Pairs a menu entry's MenuItemType id with the title it shows.
 */
namespace PetanqueCalendriers.Models
{
    public class HomeMenuItem
    {
        public MenuItemType Id { get; set; }

        public string Title { get; set; }
    }
}
