/*
 * Builds a fixed list of partner entries, each an image with its link, at construction. The
 * entries go into an observable collection that a view can bind.
 */
using System.Collections.ObjectModel;

namespace PetanqueCalendriers.Partenaires
{
    class PartenairesListViewModel
    {
        public PartenairesListViewModel()
        {
            Partenaires = new ObservableCollection<PartenaireViewModel>();

            LoadPartenaires();
        }

        void LoadPartenaires()
        {
            if (Partenaires != null)
            {
                // Clearing first means a repeated load leaves exactly the two entries instead of
                // adding copies.
                Partenaires.Clear();
                PartenaireViewModel partenaire = new PartenaireViewModel("broutybonplans.png", "https://bonsplans.example/?locale=fr_FR");
                Partenaires.Add(partenaire);
                partenaire = new PartenaireViewModel("bonusQualetia.jpg", "https://boutique-partenaire.example/products/petanque-tout-terrain");
                Partenaires.Add(partenaire);
            }
        }

        public ObservableCollection<PartenaireViewModel> Partenaires { get; set; }
    }
}
