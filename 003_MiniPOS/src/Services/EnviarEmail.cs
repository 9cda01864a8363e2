/*
 * Emails a random six-digit access code over authenticated SMTP and later checks a submitted code
 * against it. EnviarCadastro stores the address and code in two static fields once the send
 * completes, and CodigoValido compares against them, so only the most recent successful send, for
 * one address process-wide, can be confirmed.
 */
using System;
using System.Net;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace MiniPOS.Services
{
    public static class EnviarEmail
    {
        private static string emailEnviado;
        private static int codigoEnviado;

        /// <summary>
        /// Sends a random access code to the address; false when the mail could not be sent.
        /// </summary>
        public static async Task<bool> EnviarCadastro(string Email)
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
                // The upper bound is exclusive, so codes run from 100000 to 999999 and are never
                // 0.
                int chaveSeguraca = RandomNumberGenerator.GetInt32(100000, 1000000);
                string assunto = "Código de seguraça MelleVex APP";
                string corpo = "Obrigado por se cadastrar no MelleVex App, seu código de acesso é :" + chaveSeguraca.ToString();
                String body = "";
                body += "<header> <h1>" + assunto + " </h1> </header>";
                body += "<header> <h3> " + corpo + " </h3> </header>";
                Email_.Body = body;

                await smtp.SendMailAsync(Email_);
                // Set only after the send succeeds, so a failure leaves the earlier address and
                // code valid.
                emailEnviado = Email;
                codigoEnviado = chaveSeguraca;
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, whether from building the message or sending it, is reported as
                // false.
                return false;
            }
        }

        /// <summary>
        /// True for the code last sent to this address.
        /// </summary>
        public static bool CodigoValido(string Email, int codigo)
        {
            // A stored code of 0 means nothing has been sent yet, since generated codes are never
            // 0.
            return codigoEnviado != 0 && Email == emailEnviado && codigo == codigoEnviado;
        }
    }
}
