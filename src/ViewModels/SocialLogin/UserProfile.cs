/*
 * Holds the signed-in user's sub claim, names, email, picture link and user name as
 * SocialLoginViewModel reads them from the id token. The setters are internal, so only this
 * assembly can change them after construction.
 */
namespace PetanqueCalendriers.ViewModels.SocialLogin
{
    public class UserProfile
    {
        public UserProfile(string sub, string prenom, string nom, string email, string pictureLink, string userName)
        {
            Sub = sub;
            Prenom = prenom;
            Nom = nom;
            Email = email;
            PictureLink = pictureLink;
            UserName = userName;
        }

        public string Sub { get; internal set; }

        public string Prenom { get; internal set; }

        public string Nom { get; internal set; }

        public string Email { get; internal set; }

        public string PictureLink { get; internal set; }

        public string UserName { get; internal set; }
    }
}
