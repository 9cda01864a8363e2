/*
 * Login page that checks typed credentials against store settings kept as JSON in the local SQLite
 * Setting table. The constructor wires both buttons, reads the first Setting row and deserializes
 * it into storeSettings, prefilling email and password when SavePassWord is set. The login handler
 * requires both fields, then compares them with those loaded settings and, on a match, swaps the
 * app's main page to NavigationView.
 */
using System;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SQLite;
using MiniPOS.Services;
using MiniPOS.Entity;
using Newtonsoft.Json;
using DataModel;

namespace MiniPOS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SingUpView : ContentPage
    {
        public class sqlite_master
        {
            public string name { get; set; }
        }

        private Infrastructure.DbContext DbContext = new Infrastructure.DbContext();
        /// <summary>
        /// Starts as a new StoreSettings, so the login comparison still has an object when the
        /// Setting table has no rows.
        /// </summary>
        private StoreSettings storeSettings;
        protected readonly INavigationService NavigationService;

        public SingUpView()
		{
			InitializeComponent();
            storeSettings = new StoreSettings();

            btnEntrar.Clicked += btnEntrar_ClikedAsync;

            btnCadastrase.Clicked += BtnCadastrase_Clicked;

            var settingDb = DbContext.connection.Query<Setting>(" Select * From Setting  ",new string[] { }).ToList();
            if (settingDb.Count > 0)
            {
                // Only the first row is used; any further rows are ignored.
                storeSettings = JsonConvert.DeserializeObject<StoreSettings>(settingDb[0].Data);

                if (storeSettings.SavePassWord)
                {
                    txtEmail.Text = storeSettings.Email;
                    txtSenha.Text = storeSettings.Password;
                }
            }

        }


        void BtnCadastrase_Clicked(object sender, EventArgs e)
        {
            // Assigning MainPage replaces this page outright instead of pushing onto a navigation
            // stack.
            Application.Current.MainPage = new CadastroApp();
        }



        private async void btnEntrar_ClikedAsync(object sender, EventArgs e)
        {
            // The loading dialog closes when this block exits, including the early returns after
            // each alert.
            using (Acr.UserDialogs.UserDialogs.Instance.Loading("Realizando Login. Aguarde!"))
            {
                if (string.IsNullOrEmpty(txtEmail.Text))
                {
                    await DisplayAlert("Erro", "Informe um email!", "Ok");
                    return;
                }

                if (string.IsNullOrEmpty(txtSenha.Text))
                {
                    await DisplayAlert("Erro", "Informe a senha!", "Ok");
                    return;
                }

                // Uses the settings read once in the constructor, so Setting rows changed later
                // are not seen. The comparison is exact and case-sensitive.
                if (storeSettings.Password == txtSenha.Text && storeSettings.Email == txtEmail.Text)
                {
                    Application.Current.MainPage = new NavigationView();
                }
                else
                {
                    await DisplayAlert("Erro", "Usuario ou senha estão incorretos!", "Ok");
                }
            }
        }

    }
}
