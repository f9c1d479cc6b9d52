/*
 * Observable collection of Concours items with nothing beyond an empty constructor.
 */
using PetanqueCalendriers.Models;
using System.Collections.ObjectModel;

namespace PetanqueCalendriers.ViewModels
{
    public class ConcoursListViewModel : ObservableCollection<Concours>
    {
        public ConcoursListViewModel()
        {

        }
    }
}
