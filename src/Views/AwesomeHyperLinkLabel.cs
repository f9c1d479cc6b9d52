/*
 * Label subtype whose constructor adds nothing to the base Label.
 */
using Xamarin.Forms;

namespace PetanqueCalendriers.Views
{
	public class AwesomeHyperLinkLabel : Label
	{
		public AwesomeHyperLinkLabel()
		{
		}
	}
}
