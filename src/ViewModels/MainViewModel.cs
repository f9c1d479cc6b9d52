/*
 * Root view model that creates and holds the state other views share: the concours, club and
 * player lists, the social-login state and a dictionary of player lists keyed by string.
 * Everything starts empty in the constructor, and the dictionary has no entries until callers add
 * them.
 */
using PetanqueCalendriers.Models;
using PetanqueCalendriers.ViewModels.SocialLogin;
using PetanqueCalendriers.Services;
using System.Collections.Generic;

namespace PetanqueCalendriers.ViewModels
{
    public class MainViewModel : BaseViewModel
    {

        public MainViewModel()
        {
            AllConcours = new ConcoursListViewModel();
            SocialLoginViewModel = new SocialLoginViewModel();
            AllClubs = new ClubListViewModel();
            AllJoueurs = new JoueursListViewModel();
            AllJoueursDictionary = new Dictionary<string, JoueursListViewModel>();
        }
        public SocialLoginViewModel SocialLoginViewModel { get; set; }

        public ConcoursListViewModel AllConcours { get; set; }

        public ClubListViewModel AllClubs { get; set; }

        public JoueursListViewModel AllJoueurs { get; internal set; }

        public Dictionary<string,JoueursListViewModel> AllJoueursDictionary { get; set; }
    }


}
