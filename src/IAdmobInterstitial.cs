/*
 * Declares a service that shows an interstitial ad for the ad unit identifier it is given.
 */
namespace PetanqueCalendriers
{
    public interface IAdmobInterstitial
    {
        void Show(string adUnit);
    }
}
