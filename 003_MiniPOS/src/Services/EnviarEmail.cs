using System;
using System.Net;
using System.Net.Mail;

namespace MiniPOS.Services
{
    public static class EnviarEmail
    {
        public static async void EnviarCadastro(string Email)
        {
            try
            {
                MailMessage Email_ = new MailMessage();
                SmtpClient smtp = new SmtpClient("smtp.gmail.com");

                Email_.From = new MailAddress(Email);

                Email_.To.Add(Email);
                Email_.To.Add("suporte@mail.example");
                Email_.Subject = "Equipe Exemplo";


                smtp.Port = 587;

                smtp.Credentials = new NetworkCredential("sistema@mail.example", "<SMTP_PASSWORD>");

                smtp.EnableSsl = true;

                Email_.IsBodyHtml = true;
                int chaveSeguraca = Email.Length + 10870;
                string assunto = "Código de seguraça MelleVex APP";
                string corpo = "Obrigado por se cadastrar no MelleVex App, seu código de acesso é :" + chaveSeguraca.ToString();
                String body = "";
                body += "<header> <h1>" + assunto + " </h1> </header>";
                body += "<header> <h3> " + corpo + " </h3> </header>";
                Email_.Body = body;

                smtp.Send(Email_);
            }
            catch (Exception ex)
            {

            }
        }
    }
}
