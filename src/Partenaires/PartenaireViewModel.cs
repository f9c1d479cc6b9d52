/*
 * Holds one partner's image file name and link, both fixed once constructed because the properties
 * have no setter.
 */
using Xamarin.Forms;

namespace PetanqueCalendriers.Partenaires
{
    public class PartenaireViewModel
    {
        public PartenaireViewModel(string image, string link)
        {
            Image = image;
            Link = link;
        }

        public string Image { get; }
        public string Link { get; }
    }
}
