/*
 * Runs the register (TCR) registration screen. It gathers a tax number, business unit, deposit,
 * internal code and description, registers a register with the server or fetches an existing one,
 * and stores the result locally as settings records. Two MessagingCenter subscriptions made in the
 * constructor prefill fields from StoreSettings messages and record whether the page was opened
 * modally, which later decides how the page is left. RegisterTcrAsync posts a registration and
 * then calls GetTcrSettingAsync. When TcrCode is empty, GetTcrSettingAsync lists the server's
 * registers for the tax number; otherwise it downloads the configuration, stores the certificate
 * through SaveCertificate and the store and fiscal data through SaveSettings, then navigates away.
 * PrimiSertifikatAsync repeats only the certificate step.
 */
using DataModel;
using DataModel.DTO.Apis;
using DataModel.Enums;
using Fiskalizacija;
using Fiskalizacija.Data;
using Fiskalizacija.Models;


using MiniPOS.AppSettings;
using MiniPOS.Entity;
using MiniPOS.Helpers;
using MiniPOS.Services;
using MiniPOS.ViewModels.Base;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using Xamarin.Essentials;
using Xamarin.Forms;

namespace MiniPOS.ViewModels
{
    public class RegistracijaViewModel : ViewModelBase
    {
        private string _pib;
        private string _tcrCode;
        private string _businessUnitCode;
        private bool _demo;
        /// <summary>
        /// Set only by the LoginView message. After a successful save it chooses between popping
        /// the modal page and going to the root page.
        /// </summary>
        private bool _modal;
        /// <summary>
        /// Together with _cert and _operateri, this holds the parts of the last server
        /// configuration. Each fetch in GetTcrSettingAsync or PrimiSertifikatAsync overwrites all
        /// three.
        /// </summary>
        private StoreSettingDto _storeSetting;
        private CertificateDto _cert;
        private IEnumerable<OperaterSyncDto> _operateri;

        private readonly IMiniPosService _miniPosService;
        private readonly ISettingsService _settingsService;
        private readonly IFiscalSettingsRepository _fiscalSettingsRepository;

        private bool _isDemoTenant;
        private decimal _depozit;
        private string _opis;
        private string _internalCode;
        private StoreSettingDto _selectedTcr;
        private List<StoreSettingDto> _tcrList;
        private bool _isLista;
        private bool _isSingle;



        public RegistracijaViewModel(IMiniPosService miniPosService,
                            ISettingsService settingsService,
                            IFiscalSettingsRepository fiscalSettingsRepository)
        {
            _miniPosService = miniPosService;
            _settingsService = settingsService;
            _fiscalSettingsRepository = fiscalSettingsRepository;
            // Starting internal code. The SelectedTcr setter overwrites it whenever a register is
            // selected.
            _internalCode = "K01";

            // The null-conditional chain skips this when there is no session, tenant or tenant
            // name. The name is compared upper-cased, so "Demo" and "demo" both match.
            if (GlobalSettings.Sesija?.Tenant?.Name?.ToUpper() == "DEMO")
            {
                _pib = GlobalSettings.Sesija.Tenant.Pib;
                _businessUnitCode = "wq129pk864";
            }




            // Drops any earlier subscription this instance holds for the message, so the handler
            // runs at most once per message for it.
            MessagingCenter.Unsubscribe<StoreSettings>(this, Settings.StoreSettingView);
            MessagingCenter.Subscribe<StoreSettings>(this, Settings.StoreSettingView, (args) =>
            {
                // The handler runs on the main thread because it sets bound properties.
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsBusy = true;
                    // Only non-empty values overwrite the current fields. BusinessUnitCode is
                    // copied under the same TcrCode test, so a message without a TcrCode leaves
                    // both codes unchanged.
                    if (!string.IsNullOrEmpty(args.TaxNumber))
                    {
                        this.Pib = args.TaxNumber;
                    }
                    if (!string.IsNullOrEmpty(args.TcrCode))
                    {
                        this.TcrCode = args.TcrCode;
                    }
                    if (!string.IsNullOrEmpty(args.TcrCode))
                    {
                        this.BusinessUnitCode = args.BusinessUnitCode;
                    }
                    // Unless the tax number now equals the fixed value compared here, both codes
                    // are cleared. With an empty TcrCode, GetTcrSettingAsync then takes the list
                    // branch instead of fetching one register.
                    if (_pib != "02400529")
                    {
                        TcrCode = null;
                        BusinessUnitCode = null;
                    }
                    // Deposit and Demo are copied unconditionally, so a message carrying default
                    // values resets them.
                    this.Depozit = args.DepositDefault;
                    this.Demo = args.Demo;
                    // This runs after the clearing test. For example, if a demo tenant receives
                    // TaxNumber "123", the codes are cleared first and only then is Pib replaced
                    // with the fixed value.
                    if (GlobalSettings.Sesija?.Tenant?.Name?.ToUpper() == "DEMO")
                    {
                        this.IsDemoTenant = true;
                        this.Pib = "02400529";
                    }
                    IsBusy = false;
                });



            });





            MessagingCenter.Unsubscribe<String>(this, Settings.LoginView);
            // The payload "MODAL" sets _modal true and any other non-blank string sets it false. A
            // null or blank payload leaves the previous value.
            MessagingCenter.Subscribe<String>(this, Settings.LoginView, (args) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsBusy = true;
                    if (!string.IsNullOrWhiteSpace(args))
                    {
                        if (args.Equals("MODAL"))
                        {
                            _modal = true;
                        }
                        else
                        {
                            _modal = false;
                        }
                    }


                    IsBusy = false;



                });



            });










        }

        public string Pib
        {
            get { return _pib; }
            set
            {
                _pib = value;
                RaisePropertyChanged(() => this.Pib);
            }
        }

        public string TcrCode
        {
            get { return _tcrCode; }
            set
            {
                _tcrCode = value;
                RaisePropertyChanged(() => this.TcrCode);
            }
        }

        public string BusinessUnitCode
        {
            get { return _businessUnitCode; }
            set
            {
                _businessUnitCode = value;
                RaisePropertyChanged(() => this.BusinessUnitCode);
            }
        }

        public bool Demo
        {
            get { return _demo; }
            set
            {
                _demo = value;
                RaisePropertyChanged(() => this.Demo);
            }
        }

        public bool IsDemoTenant
        {
            get { return _isDemoTenant; }
            set
            {
                _isDemoTenant = value;
                // While the session tenant is named DEMO or the session's Demo flag is true, the
                // field is forced to true, so assigning false has no effect.
                if (GlobalSettings.Sesija?.Tenant?.Name?.ToUpper() == "DEMO" || GlobalSettings.Sesija?.Demo == true)
                {
                    _isDemoTenant = true;
                }

                RaisePropertyChanged(() => IsDemoTenant);
            }
        }

        public decimal Depozit
        {
            get { return _depozit; }
            set
            {
                _depozit = value;
                RaisePropertyChanged(() => Depozit);
            }
        }

        public string Opis
        {
            get { return _opis; }
            set
            {
                _opis = value;
                RaisePropertyChanged(() => Opis);
            }
        }

        public string InternalCode
        {
            get { return _internalCode; }
            set
            {
                _internalCode = value;
                RaisePropertyChanged(() => InternalCode);
            }
        }

        public bool IsLista
        {
            get { return _isLista; }
            set { _isLista = value; RaisePropertyChanged(() => IsLista); }
        }

        public bool IsSingle
        {
            get { return _isSingle; }
            set { _isSingle = value; RaisePropertyChanged(() => IsSingle); }
        }

        public List<StoreSettingDto> TcrList
        {
            get { return _tcrList; }
            set { _tcrList = value; RaisePropertyChanged(() => TcrList); }
        }

        public StoreSettingDto SelectedTcr
        {
            get { return _selectedTcr; }
            set
            {
                _selectedTcr = value;
                // Picking a register copies its codes, internal code and deposit into the editable
                // fields. A null selection clears only the selection and keeps the fields as they
                // were.
                if (_selectedTcr != null)
                {
                    BusinessUnitCode = _selectedTcr.BusinessUnitCode;
                    TcrCode = _selectedTcr.TcrCode;
                    InternalCode = _selectedTcr.InternalCode;
                    Depozit = _selectedTcr.DepositDefault;

                }
                RaisePropertyChanged(() => SelectedTcr);
            }
        }





        /// <summary>
        /// Each read of these properties creates a new Command wrapping the async method; the UI
        /// receives the instance whenever it reads the property.
        /// </summary>
        public ICommand GetTcrSettingCommand => new Command(async () => await GetTcrSettingAsync());
        public ICommand RegisterTcrCommand => new Command(async () => await RegisterTcrAsync());
        public ICommand ShowTenantCommand => new Command(async () => await OtvoriRegistracijuAsync());
        public ICommand PrimiSertifikatCommand => new Command(async () => await PrimiSertifikatAsync());





        private async Task OtvoriRegistracijuAsync()
        {
            await NavigationService
                        .NavigateToModalAsync<ServerTenantViewModel>();
        }

        /// <summary>
        /// Only a StoreSettings payload is used; any other navigation data is ignored. The TcrCode
        /// set here decides which branch GetTcrSettingAsync takes later. Opis is built as "Kasa"
        /// plus the internal code, so "K01" gives "KasaK01".
        /// </summary>
        public override Task InitializeAsync(object navigationData)
        {
            if (navigationData != null)
            {
                if (navigationData is StoreSettings ss)
                {
                    Pib = ss.TaxNumber;
                    TcrCode = ss.TcrCode;
                    BusinessUnitCode = ss.BusinessUnitCode;
                    InternalCode = ss.InternalCode;
                    Demo = ss.Demo;
                    Depozit = ss.DepositDefault;
                    Opis = "Kasa" + ss.InternalCode;
                }

            }

            return base.InitializeAsync(navigationData);

        }


        private async Task GetTcrSettingAsync()
        {

            // The method returns before IsBusy is set, so the busy indicator is not touched when
            // offline.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await DialogService
                            .ShowAlertAsync("Nemate internet konekciju, OBAVEZNO SE POVEŽITE NA INTERNET da bi završili proces registracije", "Internet problem", "Ok");
                return;
            }


            IsBusy = true;


            try
            {

                // An empty TcrCode means no register is known yet, so the method asks the server
                // for every register under the tax number and lets the user pick one.
                if (string.IsNullOrEmpty(_tcrCode))
                {
                    IsLista = false;
                    //Za Pib trazimo sve kase
                    var tcrConfigurations = await _miniPosService.GetAllStoreSettings(Pib);


                    // The software code follows the Demo flag. The filter keeps registers with the
                    // same Demo value whose SoftwareCode either matches or is null. Example: with
                    // Demo true, a register {Demo true, SoftwareCode null} is kept and a register
                    // {Demo false} is dropped.
                    var softwer = Demo ? FiskalKonstante.SoftwareCodeDemo : FiskalKonstante.SoftwareCode;


                    var TLista = tcrConfigurations.Where(x => x.Demo == Demo && (x.SoftwareCode == null || x.SoftwareCode == softwer)).ToList();


                    //vratio je kasu ili kase i za sve vazi da MORAJU biti u skaldu sa Demo i Prouzvodnom verz softvera, a postoje stare kase kojih nema u novim podacima registracije
                    //MOraju biti registrovane
                    if (TLista != null && TLista.Any())
                    {
                        //Ovdje provjeravamo da li ima vise kasa za istog Komitenta
                        if (TLista.Count() > 1)
                        {
                            // The list view is shown only when more than one register matches.
                            // TcrList is assigned only here.
                            IsLista = true;
                            IsSingle = !IsLista;
                            TcrList = TLista;
                        }
                        else
                        {
                            IsLista = false;
                            IsSingle = !IsLista;
                        }


                        // Selecting the first match fills BusinessUnitCode, TcrCode, InternalCode
                        // and Depozit through the SelectedTcr setter.
                        var first = TLista.FirstOrDefault();
                        if (first != null)
                        {
                            SelectedTcr = first;
                        }
                        //Poredimo u odnosu na predodredjenu internu sifru koja mora da bi mogli uspjesno da zavrsimo registraciju
                        var tcrWithInternalCode = TLista.FirstOrDefault(x => x.InternalCode == _internalCode);
                        // The SelectedTcr setter has already copied first's InternalCode into
                        // _internalCode, so this lookup compares against that code.
                        if (tcrWithInternalCode != null)
                        {
                            SelectedTcr = tcrWithInternalCode;
                        }
                        else
                        {
                            TcrCode = null;
                        }

                    }
                    else
                    {
                        //Ni jedna kasa nije registrovana
                        await DialogService
                                .ShowAlertAsync("Nemate registrovan ni jedan uredjaj na serveru", "Problem", "Ok");
                    }



                }
                else
                {
                    // A known TcrCode means one register's full configuration (store data,
                    // certificate, operators) can be fetched directly.
                    var configuration = await _miniPosService.GetTcrSetting(Pib, TcrCode);//request
                    IsLista = false;

                    if (configuration != null)
                    {
                        _storeSetting = configuration.StoreSetting;//Request
                        _cert = configuration.Certificate;
                        _operateri = configuration.Operaters;

                        // The certificate is saved only when the server returned one. A missing
                        // certificate is skipped silently here, unlike in PrimiSertifikatAsync.
                        if (_cert != null)
                        {
                            Sertifikat sertifikat = new Sertifikat()
                            {
                                FileName = configuration.Certificate.FileName,
                                Base64 = configuration.Certificate.Base64,
                                Password = configuration.Certificate.Password,
                                Pib = configuration.Certificate.Pib,
                                Thumbprint = configuration.Certificate.Thumbprint,
                                Stamp = configuration.Certificate.Stamp
                            };

                            await SaveCertificate(sertifikat);//INSERT Cert in BD
                        }


                        if (_storeSetting != null)
                        {
                            // BusinessUnitCode is refreshed from the server before SaveSettings
                            // runs, because SaveSettings builds FiscalSettings from the view
                            // model's BusinessUnitCode and TcrCode rather than from storeSettings.
                            BusinessUnitCode = _storeSetting.BusinessUnitCode;

                            // VAT is fixed at 21 whatever the server sent. OperaterCode comes from
                            // the first operator and is null when the operator list is null or
                            // empty.
                            StoreSettings storeSettings = new StoreSettings()
                            {
                                BusinessUnitCode = _storeSetting.BusinessUnitCode,
                                TcrCode = _storeSetting.TcrCode,
                                TaxNumber = _storeSetting.TaxNumber,
                                StoreName = _storeSetting.StoreName,
                                StoreAddress = _storeSetting.StoreAddress,
                                StoreOwner = _storeSetting.StoreOwner,
                                CompanyName = _storeSetting.CompanyName,
                                CompanyAddress = _storeSetting.CompanyAddress,
                                CompanyTown = _storeSetting.CompanyTown,
                                VAT = 21, ///NOVA zakonska VRIJEDNOST
                                DepositDefault = _storeSetting.DepositDefault,
                                InternalCode = _storeSetting.InternalCode,
                                Email = _storeSetting.Email,
                                Mobile = _storeSetting.Mobile,
                                OperaterCode = _operateri?.FirstOrDefault()?.OperaterCode,
                                Demo = _storeSetting.Demo,
                                IsNotVatPayer = _storeSetting.IsNotVatPayer

                            };


                            // Navigation happens only after both records are stored. A null
                            // configuration or StoreSetting leaves the page open without any
                            // message.
                            await SaveSettings(storeSettings);//INSERT STORESETTINGS and FISCALSETTINGS
                                                              //vrati u login
                            if (_modal)
                            {
                                await NavigationService.RemoveModalAsync();
                            }
                            else
                            {
                                await NavigationService.NavigateToRootPage();
                            }
                        }
                    }
                }




            }
            catch (Exception ex)
            {
                // The catch handles the exception with a 3000 ms toast, so execution continues and
                // IsBusy is cleared below.
                DialogService.ShowToast("Greška kod konektovanja na server: " + ex.Message, 3000);
            }

            IsBusy = false;
        }


        /// <summary>
        /// Registers a new register with the server from the current fields, then reuses
        /// GetTcrSettingAsync to download and store its configuration.
        /// </summary>
        async Task RegisterTcrAsync()
        {

            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await DialogService
                            .ShowAlertAsync("Nemate internet konekciju, OBAVEZNO SE POVEŽITE NA INTERNET da bi završili proces registracije", "Internet problem", "Ok");
                return;
            }

            IsBusy = true;

            // The software codes are chosen by Demo. The same literal pairs appear in
            // SaveSettings' SetSoftware calls in SoftwarePrCode-then-SoftwareMaintCode order, so
            // changing one place means changing the other.
            var registerTcr = new RegisterTcrInput()
            {
                Pib = Pib,
                BusinessUnitCode = BusinessUnitCode,
                DepositDefault = Depozit,
                InternalCode = InternalCode,
                SoftwareCode = !Demo ? FiskalKonstante.SoftwareCode : FiskalKonstante.SoftwareCodeDemo,
                SoftwareMaintCode = !Demo ? "un738lh817" : "wy085lo675",
                SoftwarePrCode = !Demo ? "bi346vu521" : "fr484gm278",
                StampCertificate = false,
                Description = Opis,
                Demo = Demo
            };

            try
            {
                // A null result ends the method with no message, clearing only IsBusy.
                FiscalSettings settings = await _miniPosService.RegistrujTcr(registerTcr);
                if (settings != null)
                {

                    // The returned TcrCode is stored before GetTcrSettingAsync runs, so that call
                    // takes the fetch branch. If the response's TcrCode is empty, it takes the
                    // list branch instead.
                    TcrCode = settings.TcrCode;
                    BusinessUnitCode = settings.BusinessUnitCode;

                    // Broadcasts the new settings to subscribers of FiscalSettingRegistrationView
                    // before anything is stored locally.
                    MessagingCenter.Send<FiscalSettings>(settings,
                            Settings.FiscalSettingRegistrationView);

                    // The fiscal settings are also saved again by SaveSettings during the
                    // GetTcrSettingAsync call below, under SettingType.FiscalizationSetting.
                    await _fiscalSettingsRepository.Add(settings);


                    //Ovdje ce se izvrsiti rediretovanje na postojeci GET koji imamo u slucaju da nam ni BusUnit i Tcr nisu se popunili odgovorom
                    await GetTcrSettingAsync();

                    // GetTcrSettingAsync sets IsBusy false at its own end, so the busy indicator
                    // drops before this toast shows.
                    DialogService.ShowToast("Registrovana kasa: " + TcrCode, 5000);

                }
            }
            catch (Exception ex)
            {
                // GetTcrSettingAsync catches its own exceptions and shows a toast, so this alert
                // covers failures in registration, the broadcast or the repository add.
                await DialogService.ShowAlertAsync("Neispravna registracija, greška: " + ex.Message, "Upozorenje", "OK");

            }



            IsBusy = false;
        }

        /// <summary>
        /// Downloads the configuration again and stores only the certificate. Store and fiscal
        /// settings are left alone and no navigation happens. Unlike the other two actions, there
        /// is no connectivity check before the request.
        /// </summary>
        private async Task PrimiSertifikatAsync()
        {

            IsBusy = true;

            try
            {

                var configuration = await _miniPosService.GetTcrSetting(Pib, TcrCode);//request

                IsLista = false;

                // A null configuration ends the method without any message.
                if (configuration != null)
                {
                    _storeSetting = configuration.StoreSetting;//Request
                    _cert = configuration.Certificate;
                    _operateri = configuration.Operaters;

                    if (_cert != null)
                    {
                        Sertifikat sertifikat = new Sertifikat()
                        {
                            FileName = configuration.Certificate.FileName,
                            Base64 = configuration.Certificate.Base64,
                            Password = configuration.Certificate.Password,
                            Pib = configuration.Certificate.Pib,
                            Thumbprint = configuration.Certificate.Thumbprint,
                            Stamp = configuration.Certificate.Stamp
                        };
                        await SaveCertificate(sertifikat);//INSERT Cert in BD
                    }
                    else
                    {
                        await DialogService.ShowAlertAsync("Ne postoji sertifikat za ovog korisnika", "Upozorenje", "U Redu");
                    }

                }
            }
            catch (Exception ex)
            {
                // Any failure in the request or the save is reported here, and IsBusy is then
                // cleared.
                await DialogService.ShowAlertAsync("Greška kod prijema sertifikat za ovog korisnika " + ex.Message, "Upozorenje", "U Redu");
            }

            IsBusy = false;
        }


        /// <summary>
        /// Keeps one certificate record. Only Pib, Base64, Password and Stamp are serialized into
        /// it; FileName and Thumbprint from the argument are not stored.
        /// </summary>
        private async Task SaveCertificate(Sertifikat sertifikat)
        {

            Sertifikat cert = new Sertifikat()
            {
                Pib = sertifikat.Pib,
                Base64 = sertifikat.Base64,
                Password = sertifikat.Password,
                Stamp = sertifikat.Stamp


            };

            // SettingType.CertificateSetting holds the single certificate record; the generated Id
            // is used only when no record of that type exists yet.
            Setting settingCert = new Setting
            {
                Id = Generator.GenerateKey(),
                SettingType = (int)SettingType.CertificateSetting,
                Data = JsonConvert.SerializeObject(cert)
            };


            // Any existing record of the certificate type is looked up so its Id can be reused.
            // Replacing the generated Id makes the write an update in place rather than a second
            // record.
            var certSettings = await _settingsService.GetSettingAsync(x => x.SettingType == (int)SettingType.CertificateSetting);

            if (certSettings != null)
            {
                //UPDATE
                settingCert.Id = certSettings.Id;
                await _settingsService.UpdateSettingAsync(settingCert);
            }
            else
            {
                //INSERT
                await _settingsService.InsertSettingAsync(settingCert);
            }


        }


        /// <summary>
        /// Stores the shop settings as SettingType.StoreSetting and the fiscal settings as
        /// SettingType.FiscalizationSetting, one record each, updating in place when a record
        /// already exists.
        /// </summary>
        private async Task SaveSettings(StoreSettings storeSettings)
        {

            // The record is built first with a fresh Id, which is replaced below when a store
            // record already exists.
            Setting setting = new Setting
            {
                Id = Generator.GenerateKey(),
                SettingType = (int)SettingType.StoreSetting,
                Data = JsonConvert.SerializeObject(storeSettings)
            };

            bool isSettingExists = false;
            string storeSettingId = null;

            // Finding an existing record means its Id is kept, so repeated registrations overwrite
            // one store record instead of adding new ones.
            var settings = await _settingsService.GetSettingAsync(x => x.SettingType == (int)SettingType.StoreSetting);
            if (settings != null)
            {
                isSettingExists = true;
                storeSettingId = settings.Id;
            }

            if (isSettingExists)
            {
                //UPDATE
                setting.Id = storeSettingId;
                await _settingsService.UpdateSettingAsync(setting);
            }
            else
            {
                //INSERT
                await _settingsService.InsertSettingAsync(setting);
            }





            // The fiscal settings mix sources: BusinessUnitCode and TcrCode come from the view
            // model, while OperaterCode and TaxNumber come from storeSettings. The view model
            // codes must therefore be set before this method is called.
            FiscalSettings fiscalSetting = new FiscalSettings(BusinessUnitCode, storeSettings.OperaterCode, TcrCode, storeSettings.TaxNumber);

            // Software codes follow the Demo flag and must match those sent in RegisterTcrAsync.
            if (Demo)
            {
                fiscalSetting.SetSoftware(FiskalKonstante.SoftwareCodeDemo, "fr484gm278", "wy085lo675");
            }
            else
            {
                fiscalSetting.SetSoftware(FiskalKonstante.SoftwareCode, "bi346vu521", "un738lh817");
            }


            fiscalSetting.Demo = Demo;
            fiscalSetting.DepositDefault = storeSettings.DepositDefault;
            fiscalSetting.IsNotVatPayer = storeSettings.IsNotVatPayer;

            // The lookup runs before the record is built. Its Id, when present, replaces the
            // generated one so that the fiscal record is updated in place.
            var existingFiscalSettings = await _settingsService.GetSettingAsync(x => x.SettingType == (int)SettingType.FiscalizationSetting);

            Setting settingFiskal = new Setting
            {
                Id = Generator.GenerateKey(),
                SettingType = (int)SettingType.FiscalizationSetting,
                Data = JsonConvert.SerializeObject(fiscalSetting)
            };
            if (existingFiscalSettings != null)
            {
                //UPDATE
                settingFiskal.Id = existingFiscalSettings.Id;
                await _settingsService.UpdateSettingAsync(settingFiskal);
            }
            else
            {
                //INSERT
                await _settingsService.InsertSettingAsync(settingFiskal);
            }




        }





    }
}
