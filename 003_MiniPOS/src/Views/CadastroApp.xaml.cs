/*
 * Registration page that sends a code to the typed email and, once the user enters a code that
 * EnviarEmail.CodigoValido accepts, replaces the app's main page with NavigationView. Both buttons
 * end in EnviarCodigo. btnConfirmado first checks the connection, checks the email format and
 * sends the email. btnCodigo only requires a non-empty email and goes straight to the code prompt.
 * Each handler wraps its work in a loading dialog that is disposed when the handler returns.
 */
using MiniPOS.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiniPOS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CadastroApp : ContentPage
    {
        public CadastroApp()
        {
            InitializeComponent();
            // Handlers are attached after InitializeComponent because the named buttons exist only
            // once the XAML has loaded.
            btnConfirmado.Clicked += BtnConfirmado_Clicked;
            btnCodigo.Clicked += BtnCodigo_Clicked;
        }

        /// <summary>
        /// Skips the connectivity check, the format check and the sending step, so a code that was
        /// already sent can be entered directly.
        /// </summary>
        private async void BtnCodigo_Clicked(object sender, EventArgs e)
        {
            using (var dialog = Acr.UserDialogs.UserDialogs.Instance.Loading("Autenticando. Aguarde!", null, null, true, Acr.UserDialogs.MaskType.Clear))
            {
                if (string.IsNullOrEmpty(txtEmail.Text))
                {
                    await DisplayAlert("Erro", "Informe o email.", "Ok");
                    btnConfirmado.Text = "Confirmar";
                    return;
                }

                using (var pro = Acr.UserDialogs.UserDialogs.Instance.Progress("Aguarde...", null, null, true, null))
                {
                    // The bar moves to 50 before the prompt and 100 after it, whatever the
                    // prompt's outcome.
                    pro.PercentComplete += 50;


                    await EnviarCodigo();

                    pro.PercentComplete += 50;
                }
            }
        }

        bool IsValidEmail(string email)
        {
            try
            {
                var addr = new System.Net.Mail.MailAddress(email.Trim());

                return addr.Address == email;
            }
            catch
            {
                return false;
            }
        }

        private async void BtnConfirmado_Clicked(object sender, EventArgs e)
        {



            using (var dialog = Acr.UserDialogs.UserDialogs.Instance.Loading("Autenticando. Aguarde!", null, null, true, Acr.UserDialogs.MaskType.Clear))
            {
                if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
                {
                    await DisplayAlert("Erro", "Sem conexão com a internet.", "Ok");

                    return;
                }

                // Every failure path after this point sets the text back to "Confirmar"; the
                // offline return above leaves the text unchanged.
                btnConfirmado.Text = "Aguarde...";
                if (string.IsNullOrEmpty(txtEmail.Text))
                {
                    await DisplayAlert("Erro", "Informe o email.", "Ok");

                    btnConfirmado.Text = "Confirmar";
                    return;
                }

                if (!IsValidEmail(txtEmail.Text))
                {
                    btnConfirmado.Text = "Confirmar";
                    await DisplayAlert("Erro", "Email inválido!", "ok");
                    txtEmail.Focus();
                    return;
                }

                // Runs only after the connection, empty and format checks pass; the code prompt
                // appears only if sending reports success.
                if (!await EnviarEmail.EnviarCadastro(txtEmail.Text))
                {
                    btnConfirmado.Text = "Confirmar";
                    await DisplayAlert("Erro", "Não foi possível enviar o código para o email!", "ok");
                    return;
                }

                await EnviarCodigo();

              
            }
        }

        async Task EnviarCodigo()
        {

            await DisplayAlert("Atenção", "Cadastre seus dados da empresa e senha do app em : Configuração > Cadastro de Empresa!", "ok");

            var prompt = await Acr.UserDialogs.UserDialogs.Instance.PromptAsync(new Acr.UserDialogs.PromptConfig()
            {
                Title = "Informe o código de segurança que foi enviado para seu email.",
                InputType = Acr.UserDialogs.InputType.Number,
                Message = "",
                OkText = "CONCORDO",
                CancelText = "Cancelar",
                Placeholder = "Código de segurança:."

            });
            // Cancel or blank input returns silently, with no message.
            if (prompt.Ok && !string.IsNullOrWhiteSpace(prompt.Text))
            {
             
                int codigo;
                // A non-numeric entry fails TryParse and leaves codigo at 0, which is still passed
                // to CodigoValido.
                int.TryParse(prompt.Text, out codigo);
                if (EnviarEmail.CodigoValido(txtEmail.Text, codigo))
                {
                    // Replacing MainPage drops this page entirely rather than pushing onto a
                    // navigation stack.
                    Application.Current.MainPage = new NavigationView();
                }
                else
                {
                    btnConfirmado.Text = "Confirmar";
                    await DisplayAlert("Erro", "Código de segurança é inválido!", "ok");
                }
              
            }
        }
    }
}
