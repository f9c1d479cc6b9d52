/*
 * Settings screen that reads and writes the shared Settings singleton: country, main département,
 * the neighbouring-départements switch and a custom département list. Each change goes straight
 * into Settings, and the label of resulting départements is then refreshed from
 * DepartmentsListAsOneString. InitSettingsPage must be called to fill the controls and hook up the
 * switches. A country change reloads the authorised départements before the département list is
 * rebuilt. The two return buttons navigate only when that label is not empty.
 */
using PetanqueCalendriers.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PetanqueCalendriers.Views
{
    [DesignTimeVisible(false)]
    public partial class SettingsPage : ContentPage
    {
        /// <summary>
        /// Page whose menu the return buttons use to navigate.
        /// </summary>
        MainPage _mainPage;
        public SettingsPage(MainPage mainPage)
        {
            InitializeComponent();
            // The label wording depends on the current country, so it is set again after a country
            // change.
            InitLabelsTextForDepartements();
            _mainPage = mainPage;
            comboBoxPays.SelectionChanged += ComboBoxPays_SelectionChanged;
            comboBoxDepartement.SelectionChanged += ComboBox_SelectionChanged;
        }

        private void InitLabelsTextForDepartements()
        {
            departementComboboxLabel.Text = Settings.Instance.TextesDepartements.DepartementMajusculePremiereLettre + " : ";
            switchVoisinsLabel.Text = "Inclure les " + Settings.Instance.TextesDepartements.DepartementsVoisins + " ?";
            departementsSelectionnesLabel.Text = Settings.Instance.TextesDepartements.DepartementsSelectionnes + " :";
        }

        public void InitSettingsPage()
        {
            InitComboboxPays();
            InitComboboxDepartements();

            selectedDepartmentsLabel.Text = Settings.Instance.DepartmentsListAsOneString;

            //set toogle values
            switchVoisins.IsToggled = Settings.Instance.WithLimitrophes;
            switchCustom.IsToggled = Settings.Instance.CustomDepartmentsMode;

            // Handlers are attached only after the initial IsToggled values are set, so restoring
            // settings does not run them; the forced reset below does run them.
            switchVoisins.Toggled += SwitchVoisins_Toggled;
            switchCustom.Toggled += SwitchCustom_Toggled;
            customDepartmentText.Text = Settings.Instance.CustomDepartments;

            // Custom mode is offered only for France; for any other country it is switched off and
            // stored as off.
            if (Settings.Instance.Pays != "France - Pétanque")
            {
                switchCustom.IsToggled = false;
                Settings.Instance.CustomDepartmentsMode = false;
                stackExpert.IsVisible = false;
            } 

            InitStackPanelDepartmentVisibility();
        }

        private void InitComboboxDepartements()
        {
            try
            {
                List<string> listDepartements = Settings.Instance.AutorizedDepartments;
                if(Settings.Instance.Pays == "France - Pétanque")
                {
                    listDepartements.Remove("Nationaux");
                }
                comboBoxDepartement.ComboBoxSource = listDepartements;
                comboBoxDepartement.Text = "";
                // A stored main département is reselected. Otherwise the first entry becomes the
                // default and is saved; on an empty list that throws, and the catch below absorbs
                // it.
                if (!string.IsNullOrEmpty(Settings.Instance.MainDepartment))
                {
                    comboBoxDepartement.SelectedItem = Settings.Instance.MainDepartment;
                    comboBoxDepartement.SelectedValue = Settings.Instance.MainDepartment;
                }
                else
                {
                    comboBoxDepartement.SelectedItem = listDepartements[0];
                    comboBoxDepartement.SelectedValue = listDepartements[0];
                    Settings.Instance.MainDepartment = listDepartements[0];

                    DisplaySelectedDepartments();
                }
            }
            catch { }
        }
        private void InitComboboxPays()
        {
            List<string> autorizedCountries = Settings.Instance.AutorizedCountries;
            comboBoxPays.ComboBoxSource = autorizedCountries;
            comboBoxPays.SelectedItem = Settings.Instance.Pays;
        }

        private void SwitchVoisins_Toggled(object sender, ToggledEventArgs e)
        {
            Settings.Instance.WithLimitrophes = e.Value;
            DisplaySelectedDepartments();
        }

        


        private void SwitchCustom_Toggled(object sender, ToggledEventArgs e)
        {
            Settings.Instance.CustomDepartmentsMode = e.Value;
            InitStackPanelDepartmentVisibility();
            DisplaySelectedDepartments();
            // Leaving custom mode rebuilds the département combobox, which reselects the stored
            // main département.
            if (!e.Value) InitComboboxDepartements();
        }

        private void InitStackPanelDepartmentVisibility()
        {
            stackDepVoisins.IsVisible = !Settings.Instance.CustomDepartmentsMode;
            stackDepCustom.IsVisible = Settings.Instance.CustomDepartmentsMode;
        }

        private void ComboBox_SelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            // A non-string value leaves the main département unchanged, but the label is still
            // refreshed.
            if (e.Value is String selected)
            {
                Settings.Instance.MainDepartment = selected;
            }
            DisplaySelectedDepartments();
        }

        private async void ComboBoxPays_SelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            // Reselecting the current country changes nothing except refreshing the label.
            if (e.Value is String selected && selected != Settings.Instance.Pays)
            {
                Settings.Instance.Pays = selected;
                // Authorised départements must be loaded before the combobox is rebuilt from them.
                await Settings.Instance.LoadAutorizedDepartments();
                InitComboboxDepartements();
                InitLabelsTextForDepartements();
                // As at opening, expert mode exists only for France.
                stackExpert.IsVisible = selected == "France - Pétanque";
                // If custom mode was on, this fires SwitchCustom_Toggled, which stores the mode as
                // off and rebuilds the département combobox.
                if (!stackExpert.IsVisible) switchCustom.IsToggled = false;
                DisplaySelectedDepartments();
                
            }
            DisplaySelectedDepartments();
        }

        private void DisplaySelectedDepartments()
        {
            selectedDepartmentsLabel.Text = Settings.Instance.DepartmentsListAsOneString;
        }

        /// <summary>
        /// Goes to the calendar only when the selected-départements label has text; otherwise an
        /// alert says what to pick.
        /// </summary>
        private async void ButtonRetourCalendrier_Clicked(object sender, EventArgs e)
        {
            // Verifier qu'il y a au moins un elem de Settings.Instance.DepartmentsToDisplay
            if (string.IsNullOrEmpty(selectedDepartmentsLabel.Text))
            {
                await DisplayAlert("Alerte", "Veuillez selectionner au moins " + Settings.Instance.TextesDepartements.UnDepartementText, "OK");
            }
            else
            {
                await _mainPage.MenuPage.NavigateTo(MenuItemType.MonCalendrier);
            }
        }

        /// <summary>
        /// Accepts only a digit, '-', A or B as the last typed character, then stores the text
        /// upper-cased as the custom département list. Only the final character is checked, so a
        /// pasted string is kept as it is apart from its last character.
        /// </summary>
        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            Entry textEntry = sender as Entry;
            string textCBref = textEntry.Text;
            if (!string.IsNullOrEmpty(textCBref))
            {
                char last = textCBref[textCBref.Length - 1]; //Get the last character that's entered by the user

                // Make sure what has been entered is correct. Here it only allows digits, '-' and the letters A and B.
                if (last != '-' && !char.IsDigit(last) && last != 'a' && last != 'A' && last != 'b' && last != 'B')
                {
                    textCBref = textCBref.Substring(0, textCBref.Length - 1); // Remove the character that was entered.
                    // Assigning Text raises TextChanged again, which reruns this handler on the
                    // shortened text.
                    textEntry.Text = textCBref;
                }
            }

            // For example, "2a-" is stored as "2A-".
            Settings.Instance.CustomDepartments = textCBref.ToUpper();
            DisplaySelectedDepartments();
        }


        /// <summary>
        /// Same check as the calendar button, but it opens the players page.
        /// </summary>
        private async void ButtonRetourJoueurs_Clicked(object sender, EventArgs e)
        {
            // Verifier qu'il y a au moins un elem de Settings.Instance.DepartmentsToDisplay
            if (string.IsNullOrEmpty(selectedDepartmentsLabel.Text))
            {
                await DisplayAlert("Alerte", "Veuillez selectionner au moins " + Settings.Instance.TextesDepartements.UnDepartementText, "OK");
            }
            else
            {
                await _mainPage.MenuPage.NavigateTo(MenuItemType.Joueurs);
            }
        }
    }
}
