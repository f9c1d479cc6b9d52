using Xamarin.Forms;

namespace PetanqueCalendriers.Views.CustomListAgendaView
{
    public class EditorGrows : Editor
    {
        /// <summary>
        /// On Android the editor does not resize by itself as text grows, so its measure is
        /// invalidated on each change.
        /// </summary>
        private void EditorGrows_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                this.InvalidateMeasure();
            }
        }
    }
}
