/*
 * Runs services and repositories against a real database file: stock balance updates through
 * ProductService, the next invoice number from BillRepostitory over stored orders, and settings
 * rows through SettingsService. NewDatabase must set the static DbContext.LocalFilePath before the
 * DbContext is built. Each call points it at a new temporary folder, so no test reads rows written
 * by another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using DataModel;
using DataModel.Enums;
using MiniPOS.Entity;
using MiniPOS.Helpers;
using MiniPOS.Infrastructure;
using MiniPOS.Infrastructure.Repository.FiscalImpl;
using MiniPOS.Infrastructure.Repository.Impl;
using MiniPOS.Services.Impl;
using Xunit;

namespace MiniPOS.Tests.Database
{
    public class DatabaseTests
    {
        static DbContext NewDatabase()
        {
            DbContext.LocalFilePath = Directory.CreateTempSubdirectory("dldpos").FullName;
            return new DbContext();
        }

        [Fact]
        public async Task Stock_balance_rises_and_falls_per_product_and_unit()
        {
            var db = NewDatabase();
            var stock = new StockBalanceRepository(db);
            var products = new ProductService(new ProductRepository(db), new OrderRepository(db), new OrderDetailRepository(db),
                new PurchaseOrderRepository(db), new PurchaseOrderDetailRepository(db), stock, new CategoryRepository(db),
                new UnitRepository(db), new SupplierRepository(db), new CustomerRepository(db), new SettingRepository(db));

            // Each movement gets a new Guid Id, so no two movements share an Id even when product
            // and unit are the same.
            StockBalanceItem Item(float qty, UpdateType type, string unit = "kom") =>
                new StockBalanceItem { Id = Guid.NewGuid().ToString(), ProductId = "p1", UnitId = unit, Quantity = qty, UpdateType = type };

            await products.UpdateStockBalanceAsync(new List<StockBalanceItem> { Item(10, UpdateType.Increase) });
            // The kom balance is 10 − 3 + 0.5 = 7.5. The kg decrease starts from nothing and
            // leaves −3, so balances are kept per product and unit and may go below zero.
            await products.UpdateStockBalanceAsync(new List<StockBalanceItem> { Item(3, UpdateType.Descrease), Item(0.5f, UpdateType.Increase), Item(3, UpdateType.Descrease, "kg") });

            Assert.Equal(7.5f, (await products.GetStockBalanceByProduct("p1", "kom")).Quantity);
            Assert.Equal(-3f, (await products.GetStockBalanceByProduct("p1", "kg")).Quantity);
        }

        [Fact]
        public async Task Next_invoice_number_counts_cash_and_non_cash_apart_per_register_and_year()
        {
            var db = NewDatabase();
            var orders = new OrderRepository(db);
            var bills = new BillRepostitory(orders);

            // With no orders stored, numbering starts at 1.
            Assert.Equal(1, await bills.GetNextInvNo(true, "tcr1", "bu1", 2026));

            var maj = DateTimeHelpers.GetDate(new DateTime(2026, 5, 1));
            // Only o1 and o2 match register tcr1, unit bu1 and year 2026. o3 belongs to another
            // business unit and o4 falls in 2025, so their higher numbers 90 and 99 must not
            // count.
            await orders.AddRangeAsync(new[]
            {
                new Order { Id = "o1", TcrCode = "tcr1", BusinessUnitCode = "bu1", Cash = true, Broj = 41, OrderDate = maj },
                new Order { Id = "o2", TcrCode = "tcr1", BusinessUnitCode = "bu1", Cash = false, BrojNoCash = 5, OrderDate = maj },
                new Order { Id = "o3", TcrCode = "tcr1", BusinessUnitCode = "bu2", Cash = true, Broj = 90, OrderDate = maj },
                new Order { Id = "o4", TcrCode = "tcr1", BusinessUnitCode = "bu1", Cash = true, Broj = 99, OrderDate = DateTimeHelpers.GetDate(new DateTime(2025, 12, 31)) },
            });

            // Cash numbers follow Broj (41 + 1 = 42) and non-cash numbers follow BrojNoCash (5 + 1
            // = 6). Another register or year has no matching order and starts again at 1.
            Assert.Equal(42, await bills.GetNextInvNo(true, "tcr1", "bu1", 2026));
            Assert.Equal(6, await bills.GetNextInvNo(false, "tcr1", "bu1", 2026));
            Assert.Equal(1, await bills.GetNextInvNo(true, "tcr2", "bu1", 2026));
            Assert.Equal(1, await bills.GetNextInvNo(true, "tcr1", "bu1", 2027));
        }

        [Fact]
        public async Task Settings_rows_are_found_and_updated_by_type()
        {
            var settings = new SettingsService(new SettingRepository(NewDatabase()));

            Assert.True(await settings.InsertSettingAsync(new Setting { Id = "s0", SettingType = (int)SettingType.StoreSetting, Data = "{\"StoreName\":\"A\"}" }));
            Assert.True(await settings.InsertSettingAsync(new Setting { Id = "s4", SettingType = (int)SettingType.FiscalizationSetting, Data = "{}" }));
            // The update finds the row by Id and replaces its Data; the count of two below shows
            // it does not add a row.
            await settings.UpdateSettingAsync(new Setting { Id = "s0", SettingType = (int)SettingType.StoreSetting, Data = "{\"StoreName\":\"B\"}" });

            Assert.Equal("s4", (await settings.GetSettingAsync(x => x.SettingType == (int)SettingType.FiscalizationSetting)).Id);
            // Looking up SettingType == 0 returns the store row, so StoreSetting has the value 0.
            Assert.Equal("{\"StoreName\":\"B\"}", (await settings.GetSettingAsync(x => x.SettingType == 0)).Data);
            Assert.Equal(2, new List<Setting>(await settings.GetAllSettingsAsync()).Count);
        }
    }
}
