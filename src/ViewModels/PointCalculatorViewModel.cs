/*
 * Works out the ranking points for a concours from its player count, its kind (A or B) and its
 * grid (A, B or C), all held as bindable properties. The concours and grid setters act like radio
 * buttons: setting one true clears the others, while setting one false clears nothing, so all
 * flags can end up false. CalculerPoints reads the fields at call time and returns the result as
 * French lines of text.
 */
using System;
using System.Text;

namespace PetanqueCalendriers.ViewModels
{
    public class PointCalculatorViewModel : BaseViewModel
    {
        int _nbJoueurs;
        bool _isConcoursB;
        bool _isGrilleB;
        bool _isGrilleC;
        bool _isConcoursA = true;
        bool _isGrilleA = true;

        public PointCalculatorViewModel()
        {
        }

        public int NbJoueurs
        {
            get => _nbJoueurs;
            set => SetProperty(ref _nbJoueurs, value);
        }

        public bool IsConcoursA
        {
            get => _isConcoursA;
            set
            {
                SetProperty(ref _isConcoursA, value);
                // Only a true value clears IsConcoursB. Setting this false leaves both flags
                // false, and CalculerPoints then takes the concours B branch.
                if (_isConcoursA)
                    IsConcoursB = !_isConcoursA;
            }
        }

        public bool IsConcoursB
        {
            get => _isConcoursB;
            set
            {
                SetProperty(ref _isConcoursB, value);
                if (_isConcoursB)
                    IsConcoursA = !_isConcoursB;
            }
        }

        public bool IsGrilleA
        {
            get => _isGrilleA;
            set
            {
                SetProperty(ref _isGrilleA, value);
                // Clearing the other two grids calls their setters with false, which does nothing
                // more, so the chain stops here.
                if (_isGrilleA)
                {
                    IsGrilleB = false;
                    IsGrilleC = false;
                }
            }
        }

        public bool IsGrilleB
        {
            get => _isGrilleB;
            set
            {
                SetProperty(ref _isGrilleB, value);
                if (_isGrilleB)
                {
                    IsGrilleA = false;
                    IsGrilleC = false;
                }
            }
        }

        public bool IsGrilleC
        {
            get => _isGrilleC;
            set
            {
                SetProperty(ref _isGrilleC, value);
                if (_isGrilleC)
                {
                    IsGrilleA = false;
                    IsGrilleB = false;
                }
            }
        }

        public string CalculerPoints()
        {
            // Works on a local copy, so the concours B scaling never changes the bound NbJoueurs.
            int nbJoueurs = _nbJoueurs;
            int vainqueurPoints = 0;
            int finaliste = 0;
            int demi = 0;
            int quart = 0;
            int huitieme = 0;
            string concoursText = "concours A";
            // Concours A bands double in size: 16–32 players give 4 points to the winner and 3 to
            // the finalist. Each band up adds one point to every round and, up to 129–256, brings
            // in one more round at 3 points. Above 1024 no band matches, and all values stay 0.
            if (IsConcoursA)
            {
                if (nbJoueurs < 16)
                {
                    return "Il n'y a pas de points à prendre en dessous de 16 joueurs.";
                }
                else if (nbJoueurs >= 16 && nbJoueurs <= 32)
                {
                    vainqueurPoints = 4;
                    finaliste = 3;
                }
                else if (nbJoueurs >= 33 && nbJoueurs <= 64)
                {
                    vainqueurPoints = 5;
                    finaliste = 4;
                    demi = 3;
                }
                else if (nbJoueurs >= 65 && nbJoueurs <= 128)
                {
                    vainqueurPoints = 6;
                    finaliste = 5;
                    demi = 4;
                    quart = 3;
                }
                else if (nbJoueurs >= 129 && nbJoueurs <= 256)
                {
                    vainqueurPoints = 7;
                    finaliste = 6;
                    demi = 5;
                    quart = 4;
                    huitieme = 3;
                }
                else if (nbJoueurs >= 257 && nbJoueurs <= 512)
                {
                    vainqueurPoints = 8;
                    finaliste = 7;
                    demi = 6;
                    quart = 5;
                    huitieme = 4;
                }
                else if (nbJoueurs >= 513 && nbJoueurs <= 1024)
                {
                    vainqueurPoints = 9;
                    finaliste = 8;
                    demi = 7;
                    quart = 6;
                    huitieme = 5;
                }
            }
            else
            {
                concoursText = "concours B";
                // Concours B divides the player count by 1.333 and rounds to nearest, halves away
                // from zero, before banding. For example, 50 players gives 37.51, so 38, band
                // 33–64, then 3, 2 and 1 points; 20 players gives 15 and the no-points message.
                nbJoueurs = (int)Math.Round(nbJoueurs / 1.333, MidpointRounding.AwayFromZero);
                if (nbJoueurs < 16)
                {
                    return "Il n'y a pas de points à prendre en dessous de 16 joueurs.";
                }
                else if (nbJoueurs >= 16 && nbJoueurs <= 32)
                {
                    // Each concours B band gives two points fewer per round than the matching
                    // concours A band.
                    vainqueurPoints = 2;
                    finaliste = 1;
                }
                else if (nbJoueurs >= 33 && nbJoueurs <= 64)
                {
                    vainqueurPoints = 3;
                    finaliste = 2;
                    demi = 1;
                }
                else if (nbJoueurs >= 65 && nbJoueurs <= 128)
                {
                    vainqueurPoints = 4;
                    finaliste = 3;
                    demi = 2;
                    quart = 1;
                }
                else if (nbJoueurs >= 129 && nbJoueurs <= 256)
                {
                    vainqueurPoints = 5;
                    finaliste = 4;
                    demi = 3;
                    quart = 2;
                    huitieme = 1;
                }
                else if (nbJoueurs >= 257 && nbJoueurs <= 512)
                {
                    vainqueurPoints = 6;
                    finaliste = 5;
                    demi = 4;
                    quart = 3;
                    huitieme = 2;
                }
                else if (nbJoueurs >= 513 && nbJoueurs <= 1024)
                {
                    vainqueurPoints = 7;
                    finaliste = 6;
                    demi = 5;
                    quart = 4;
                    huitieme = 3;
                }
            }
            // Grid A takes 2 points off every round and grid B takes 1; grid C, or no grid set,
            // keeps the values. For example, concours A with 100 players under grid A: 6, 5, 4 and
            // 3 become 4, 3, 2 and 1, and the eighth-finals drop to -2.
            if (IsGrilleA)
            {
                vainqueurPoints -= 2;
                finaliste -= 2;
                demi -= 2;
                quart -= 2;
                huitieme -= 2;
            }
            if (IsGrilleB)
            {
                vainqueurPoints--;
                finaliste--;
                demi--;
                quart--;
                huitieme--;
            }
            StringBuilder result = new StringBuilder();
            // The header reports the player count after the concours B division, not the count
            // that was entered.
            result.AppendLine(
                $"Cela fait un {concoursText} à {nbJoueurs} joueurs.");
            // Only rounds left above zero are listed, so deductions or an over-1024 count can
            // leave just the header line.
            if (vainqueurPoints > 0)
                result.AppendLine(
                    $"Le vainqueur gagne {vainqueurPoints} points.");
            if (finaliste > 0)
                result.AppendLine(
                    $"Le finaliste gagne {finaliste} points.");
            if (demi > 0)
                result.AppendLine(
                    $"Les Demi-finalistes gagnent {demi} points.");
            if (quart > 0)
                result.AppendLine(
                    $"Les quarts de finalistes gagnent {quart} points.");
            if (huitieme > 0)
                result.AppendLine(
                    $"Les huitièmes de finalistes gagnent {huitieme} points.");
            return result.ToString();
        }
    }
}
