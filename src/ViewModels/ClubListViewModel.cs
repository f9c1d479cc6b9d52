/*
 * Holds the club list shown to the user and refills it for the country stored in Settings.
 * LoadClubs clears the collection, fetches every pétanque club from ClubsFactory and sorts a copy
 * either by ranking or by département. It then adds the clubs one at a time, so bound views see
 * each insertion.
 */
using PetanqueCalendriers.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace PetanqueCalendriers.ViewModels
{
    public class ClubListViewModel : ObservableCollection<Club>
    {
        public ClubListViewModel()
        {

        }
        /// <summary>
        /// Clearing happens before the await, so the list stays empty while the fetch runs and a
        /// later call starts over instead of appending.
        /// </summary>
        public async Task LoadClubs(bool sortByClassement = false)
        {
            Clear();

            List<Club> allClubs = await ClubsFactory.GetClubs(
                "Petanque", Settings.Instance.Pays);
            List<Club> allClubsSorted;

            if(sortByClassement)
            {
                // Ranking order puts most points first, then points per player, then club name:
                // two clubs on 120 points with 10.5 and 9.0 per player come out in that order.
                allClubsSorted = new List<Club>(allClubs.OrderByDescending(club => club.NbPointsNumber).ThenByDescending(club => club.PointsParJoueurNumber).ThenBy(cl => cl.ClubNom).ToList());
            }
            else
            {
                // Directory order groups clubs by département, alphabetical within each.
                allClubsSorted = new List<Club>(allClubs.OrderBy(clu => clu.Departement).ThenBy(cl => cl.ClubNom).ToList());
            }
            // Positions are strictly sequential here, so equal points still get different numbers;
            // the directory order (by département) keeps the national ranking the clubs came with.
            int numClassement = 1;
            foreach (Club club in allClubsSorted)
            {
                if (sortByClassement)
                {
                    club.ClassementNational = numClassement.ToString();
                }
                Add(club);
                numClassement++;
            }
        }



        private static void CalculateRank(List<Club> allClubs)
        {
            int rank = 1;
            Club prevClub = allClubs.First<Club>();
            prevClub.ClassementNational = "1";
            foreach (Club club in allClubs)
            {
                if (club.NbPointsNumber == prevClub.NbPointsNumber)
                {
                    club.ClassementNational = prevClub.ClassementNational;
                }
                else
                {
                    club.ClassementNational = rank.ToString();
                }
                rank++;
                prevClub = club;
            }
        }
    }
}
