/*
 * Seller repository that keeps a single default seller in AppSettings.Settings. Add overwrites
 * that seller. Get and GetAll ignore the pib argument and return new SellerDto objects that copy
 * only its Pib, Name, Address and Town.
 */
using Fiskalizacija;
using Fiskalizacija.Data;
using Fiskalizacija.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MiniPOS.Infrastructure.Repository.FiscalImpl
{
    using AppSettings = MiniPOS.AppSettings.Settings;

    public class SellerRepository : ISellerRepository
    {
        public Task<SellerDto> Add(SellerDto seller)
        {
            // Replaces the stored default seller and returns the same object.
            AppSettings.DefaultSeller = seller;
            return Task.FromResult(seller);
            
        }

        public async Task<SellerDto> Get(string pib)
        {
            // If no default seller has been set and this is null, reading its Pib throws.
            var defaultSeller=AppSettings.DefaultSeller;

            return await Task.FromResult(
            new SellerDto
            {
                Pib=defaultSeller.Pib,
                Name=defaultSeller.Name,
                Address=defaultSeller.Address,
                Town=defaultSeller.Town
            });
                     
            
        }

        /// <summary>
        /// Always returns a one-item list, whatever pib is passed.
        /// </summary>
        public async Task<IEnumerable<SellerDto>> GetAll(string pib = null)
        {
            var defaultSeller = AppSettings.DefaultSeller;

            var lstSeller = new List<SellerDto> {
            new SellerDto
            {
                Pib=defaultSeller.Pib,
                Name=defaultSeller.Name,
                Address=defaultSeller.Address,
                Town=defaultSeller.Town
            }};

            return await Task.FromResult(lstSeller);
        }
    }
}
