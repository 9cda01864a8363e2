/*
 * Signs a user in with the password grant, renews the token with the refresh-token grant, and
 * selects a tenant by name, storing results in GlobalSettings. Login and refresh both post a form
 * body through the request service and pass the TokenModel to SaveAuthenticationResult, which
 * replaces GlobalSettings.User; IsAuthenticated and AuthenticatedUser read that same shared user.
 * The tenant id in each token body comes from GlobalSettings.Sesija, which ChangeTenantAsync sets,
 * so until a tenant is chosen the __tenant field is sent empty. Failures become alert dialogs and
 * a false or null result instead of propagating.
 */
using MiniPOS.AppSettings;
using MiniPOS.Exceptions;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using MiniPOS.Helpers;
using MiniPOS.Models;
using MiniPOS.Resources.Texts;

namespace MiniPOS.Services.Impl {
	public class AuthenticationService : IAuthenticationService {
		private readonly IRequestService _requestService;
		private readonly IDialogService _dialogService;

		/// <summary>
		/// A null user short-circuits the check, so TokenHelpers.Valid only ever sees a stored
		/// user.
		/// </summary>
		public bool IsAuthenticated
			=> GlobalSettings.User != null && TokenHelpers.Valid(GlobalSettings.User);

		public User AuthenticatedUser
			=> GlobalSettings.User;

		public AuthenticationService(IRequestService requestService, IDialogService dialogService) {
			this._requestService = requestService;
			this._dialogService = dialogService;
		}

		public async Task<bool> LoginAsync(string userName, string password) {			
			try {
				UriBuilder uriBuilder = new UriBuilder(GlobalSettings.SignInEndpoint);
				string tenant = GlobalSettings.Sesija?.Tenant?.Id;
				string scope = "openid email phone profile offline_access role Pos";
				// A null name or password becomes an empty string, and escaping keeps reserved
				// characters from splitting the form body: "a&b" is sent as "a%26b".
				string encodedUserName = Uri.EscapeDataString(userName ?? string.Empty);
				string encodedPassword = Uri.EscapeDataString(password ?? string.Empty);
				string content = $"client_id=Pos_Mobile&username={encodedUserName}&password={encodedPassword}&grant_type=password&scope={scope}&__tenant={tenant}";
				var result = await _requestService.AuthPostAsync<string, TokenModel>(uriBuilder.ToString(), content);

				// The user is saved before the null check, so every completed post replaces the
				// stored user with whatever GetUserFromResult makes of the result.
				SaveAuthenticationResult(result);

				return result != null;
			} catch (HttpRequestException httpEx) {
				// When the message is empty, no alert is shown and control falls through to the
				// final return false.
				if (!String.IsNullOrEmpty(httpEx.Message)) {
					await _dialogService.ShowAlertAsync(String.Format(AppResources.HttpRequestExceptionMessage, httpEx.Message), AppResources.HttpRequestExceptionTitle, AppResources.DialogOk);
					return false;
				}
			} catch (ConnectivityException ex) {
				// Connectivity Exception
				await _dialogService.ShowAlertAsync(AppResources.NoInternetConnection, AppResources.ExceptionTitle, "Ok");
				return false;				
			} catch (Exception) {
				// Exception
				await _dialogService.ShowAlertAsync(AppResources.HttpRequestErrorMessage, AppResources.ExceptionTitle, AppResources.DialogOk);
				return false;
			}
			// Reached only by an HttpRequestException whose message is empty.
			return false;
		}

		private void SaveAuthenticationResult(TokenModel result) {
			GlobalSettings.User = AuthenticationResultHelper.GetUserFromResult(result);
		}

		public async Task<bool> RefreshTokenAsync() {
			try {
				// With no stored user, reading RefreshToken below throws NullReferenceException,
				// which the general catch turns into the request-error alert and false.
				var user = GlobalSettings.User;

				UriBuilder uriBuilder = new UriBuilder(GlobalSettings.SignInEndpoint);
				string tenant = GlobalSettings.Sesija?.Tenant?.Id;
				string content = $"client_id=Pos_Mobile&client_secret=<CLIENT_SECRET>&grant_type=refresh_token&refresh_token={user.RefreshToken}&__tenant={tenant}";

				var result = await _requestService.AuthPostAsync<string, TokenModel>(uriBuilder.ToString(), content);

				SaveAuthenticationResult(result);

				return result != null;
			} catch (HttpRequestException httpEx) {
				if (!String.IsNullOrEmpty(httpEx.Message)) {
					await _dialogService.ShowAlertAsync(String.Format(AppResources.HttpRequestExceptionMessage, httpEx.Message), AppResources.HttpRequestExceptionTitle, AppResources.DialogOk);
					return false;
				}
			} catch (ConnectivityException ex) {
				// Connectivity Exception
				await _dialogService.ShowAlertAsync(AppResources.NoInternetConnection, AppResources.ExceptionTitle, "Ok");
				return false;
			} catch (Exception) {
				// Exception
				await _dialogService.ShowAlertAsync(AppResources.HttpRequestErrorMessage, AppResources.ExceptionTitle, AppResources.DialogOk);
				return false;
			}
			return false;
		}

		public async Task<Tenant> ChangeTenantAsync(string tenantName, string pib, bool demo) {
			try {
				// The tenant name is added as a path segment, so "shop" requests TenantByName
				// followed by "/shop".
				UriBuilder uriBuilder = new UriBuilder(GlobalSettings.TenantByName + $"/{tenantName}");
				var tenantResponse = await _requestService.GetAsync<TenantResponseModel>(uriBuilder.ToString());
				// A null or unsuccessful response gives null without any dialog.
				if (tenantResponse != null && tenantResponse.Success) {
					var tenant = new Tenant(tenantResponse.TenantId, tenantResponse.Name, true, pib);
					// The whole session is replaced, with the default language, so later login and
					// refresh calls send this tenant id.
					GlobalSettings.Sesija = new NorvovikSesija(Settings.DefaultLanguage, tenant, demo);
					return tenant;
				} else {
					return null;
				}
			} catch (HttpRequestException httpEx) {
				if (!String.IsNullOrEmpty(httpEx.Message)) {
					await _dialogService.ShowAlertAsync(String.Format(AppResources.HttpRequestExceptionMessage, httpEx.Message), AppResources.HttpRequestExceptionTitle, AppResources.DialogOk);
					return null;
				}
			} catch (ConnectivityException ex) {
				// Connectivity Exception
				await _dialogService.ShowAlertAsync(AppResources.NoInternetConnection, AppResources.ExceptionTitle, "Ok");
				return null;
			} catch (Exception) {
				// Exception
				await _dialogService.ShowAlertAsync(AppResources.HttpRequestErrorMessage, AppResources.ExceptionTitle, AppResources.DialogOk);
				return null;
			}
			return null;
		}
	}
}
