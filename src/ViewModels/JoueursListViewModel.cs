/*
 * Holds the player list for one view and fills it per département from JoueursFactory. Each
 * département's fetched players are cached in a dictionary, so later loads skip the fetch.
 * LoadJoueurs shows the whole département, sorted either by points with top-quartile marking and
 * ranks or by club. LoadJoueursFromClub narrows the list to one club.
 */
using PetanqueCalendriers.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace PetanqueCalendriers.ViewModels
{
    public class JoueursListViewModel : ObservableCollection<Joueur>
    {
        /// <summary>
        /// Cache keyed by département; entries are added once and are not refreshed here. The
        /// Joueur objects stay shared, so Color and Position set by one load remain on them.
        /// </summary>
        private Dictionary<string, List<Joueur>> _dict;
        public JoueursListViewModel()
        {
            _dict = new Dictionary<string, List<Joueur>>();
        }
        /// <summary>
        /// Copies the given list's players but starts with an empty cache, so the next load for any
        /// département fetches again.
        /// </summary>
        public JoueursListViewModel(JoueursListViewModel list)
        {
            _dict = new Dictionary<string, List<Joueur>>();
            foreach (Joueur j in list)
            {
                this.Add(j);
            }
        }
        public async Task LoadJoueurs(string departement, bool sortByPoints = true)
        {
            Clear();

            List<Joueur> allJoueurs = new List<Joueur>();
            List<Joueur> res = null;

            // get all Joueurs for departement from DB if not exist
            if (!_dict.TryGetValue(departement, out res))
            {
                res = await JoueursFactory.GetJoueursForDepartement("Petanque", Settings.Instance.Pays, departement);
                _dict.Add(departement, res);
            }
            // sort by Points
            if (sortByPoints)
            {
                try
                {
                    allJoueurs = new List<Joueur>(
                   res.OrderByDescending(
                       jo => jo.PointsAsInt)
                       .ThenBy(j => j.NomClub)
                       .ThenBy(jou => jou.Nom)
                       .ThenBy(jouu => jouu.Prenom).ToList());

                    // Deferred query: it is re-evaluated at Count, at ElementAt and in the foreach
                    // below, each time over the points-sorted list.
                    IEnumerable<Joueur> joueursWithPoints = allJoueurs.Where(j => j.PointsAsInt > 0);
                    int nbJ = joueursWithPoints.Count();

                    // Index of the quartile cut. With 10 scored players pos25 is 2, so the third
                    // highest score becomes the limit. Integer division rounds down, so with 1 to
                    // 3 players it is 0.
                    int pos25 = nbJ * 25 / 100;

                    if (nbJ > 0)
                    {
                        // Players tied with the cut score are also marked, so more than a quarter
                        // can be highlighted.
                        int limit = joueursWithPoints.ElementAt(pos25).PointsAsInt;
                        foreach (Joueur joueur in joueursWithPoints)
                        {
                            if (joueur.PointsAsInt >= limit)
                            {
                                // At 50 points or more a player counts as elite (yellow) instead
                                // of top 25 (green).
                                if (joueur.PointsAsInt >= 50)
                                {
                                    joueur.Color = System.Drawing.Color.Yellow;
                                    joueur.IsTopElite = true;
                                }
                                else
                                {
                                    joueur.IsTop25 = true;
                                    joueur.Color = System.Drawing.Color.Green;
                                }
                            }
                        }
                        // Ranks are set only when at least one player has points above zero;
                        // otherwise Position keeps its earlier value.
                        CalculateRank(allJoueurs);
                    }
                }

                catch (Exception)
                {
                }
            }
            else
            {
                try
                {
                    allJoueurs = new List<Joueur>(
                      res.OrderBy(j => j.NomClub)
                      .ThenByDescending(jo => jo.PointsAsInt)
                      .ThenBy(jou => jou.Nom)
                      .ThenBy(jouu => jouu.Prenom).ToList());
                }
                catch
                {

                }
            }

            foreach (Joueur joueur in allJoueurs)
            {
                Add(joueur);
            }
        }

        /// <summary>
        /// Competition ranking over an already sorted list. Equal points share the previous
        /// position while rank still advances, so scores 90, 80, 80, 70 get 1, 2, 2, 4.
        /// </summary>
        private static void CalculateRank(List<Joueur> allJoueurs)
        {
            int rank = 1;
            if (allJoueurs.Count > 0)
            {
                Joueur prevJoueur = allJoueurs.First<Joueur>();
                prevJoueur.Position = "1";
                foreach (Joueur j in allJoueurs)
                {
                    if (j.PointsAsInt == prevJoueur.PointsAsInt)
                    {
                        j.Position = prevJoueur.Position;
                    }
                    else
                    {
                        j.Position = rank.ToString();
                    }
                    rank++;
                    prevJoueur = j;
                }
            }

        }

        /// <summary>
        /// Filters the cached players of the given département, so only players of that département
        /// can be found.
        /// </summary>
        public async Task LoadJoueursFromClub(string departement, Club club, bool sortByPoints = true)
        {
            Clear();

            List<Joueur> allJoueurs = new List<Joueur>();
            List<Joueur> res = null;

            // get all Joueurs for departement from DB if not exist
            if (!_dict.TryGetValue(departement, out res))
            {
                res = await JoueursFactory.GetJoueursForDepartement("Petanque", Settings.Instance.Pays, departement);
                _dict.Add(departement, res);
            }
            if (sortByPoints)
            {
                // Points order matches players by NumeroClubLong against NumClub and ranks them
                // within the club, so positions restart at 1.
                allJoueurs = new List<Joueur>(
                                 res.Where(j => j.NumeroClubLong == club.NumClub).OrderByDescending(
                                     jo => jo.PointsAsInt)
                                     .ThenBy(j => j.NomClub)
                                     .ThenBy(jou => jou.Nom)
                                     .ThenBy(jouu => jouu.Prenom).ToList());
                CalculateRank(allJoueurs);
            }
            else
            {
                // Name order matches by club name instead of number and sets no positions, so
                // Position keeps any value from earlier loads.
                allJoueurs = new List<Joueur>(
                                 res
                                 .Where(j => j.NomClub == club.ClubNom)
                                 .OrderBy(j => j.NomClub)
                                 .ThenByDescending(jo => jo.PointsAsInt)
                                 .ThenBy(jou => jou.Nom)
                                 .ThenBy(jouu => jouu.Prenom).ToList());
            }

            foreach (Joueur joueur in allJoueurs)
            {
                Add(joueur);
            }
        }
    }
}
