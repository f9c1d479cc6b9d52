/*
 * Editor that, on Android, asks the layout to remeasure it after every text change so its height
 * can follow its content.
 */
using Xamarin.Forms;

namespace PetanqueCalendriers.Views.CustomListAgendaView
{
    public class EditorGrows : Editor
    {
        public EditorGrows()
        {
            TextChanged += EditorGrows_TextChanged;
        }

        private void EditorGrows_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                this.InvalidateMeasure();
            }
        }
    }
}
