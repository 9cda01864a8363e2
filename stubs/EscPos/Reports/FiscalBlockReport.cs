// The receipt printer library: the fiscal receipt of a sale (or a purchase receipt without fiscal data).
using System;
using System.Collections.Generic;
using System.Linq;
using DataModel;
using DataModel.DTO;
using DldPos.EscPos.DataModel;
using DldPos.EscPos.DataModel.Helpers;
using EscPos.Interfaces.Printer;

namespace EscPos.Reports
{
    public class FiscalBlockReport : Report
    {
        public FiscalBlockReport(IPrinter printer) : base(printer)
        {
        }

        public static decimal LineTotal(ProductInSaleOrderDto p)
        {
            return Math.Round((decimal)p.Price * (decimal)p.Quantity * (1 - (decimal)p.Discount / 100), 2);
        }

        public void Print(BillInfo bill)
        {
            var shop = bill.ShopInfo ?? new ShopInfo();
            Header(shop);
            Printer.NewLine();
            Title(bill.ReceiptHeader);
            if (bill.Duplikat) Title("DUPLIKAT");
            if (bill.Demo) Title("DEMO / TEST");

            if (bill.InvOrdNum > 0)
                Line("Račun br: ", $"{shop.BusinessUnitCode}/{bill.InvOrdNum}/{bill.OrderDate:yyyy}/{shop.TcrCode}");
            Line("Broj: ", bill.OrderNo);
            Line("Datum: ", bill.OrderDate.ToString("dd.MM.yyyy HH:mm:ss"));
            Line("Operater: ", $"{bill.OperaterCode} {bill.OperaterName}".Trim());
            Line("Softver: ", bill.SoftwareCode);
            Printer.Separator();

            var products = bill.Products ?? new List<ProductInSaleOrderDto>();
            foreach (var p in products)
            {
                Printer.AppendLine(p.Name);
                var detail = $"  {PrintFormat.Kolicina((decimal)p.Quantity)} x {PrintFormat.Iznos((decimal)p.Price)}";
                if (p.Discount != 0) detail += $" -{PrintFormat.Kolicina((decimal)p.Discount)}%";
                if (p.TaxRate != 0) detail += $" PDV {PrintFormat.Kolicina((decimal)p.TaxRate)}%";
                Printer.Columns2(detail, PrintFormat.Iznos(LineTotal(p)));
            }
            Printer.Separator();

            var subtotal = products.Sum(LineTotal);
            var deduct = (decimal)bill.DeductMoney;
            var total = subtotal - deduct;
            if (deduct != 0)
            {
                Amount("Međuzbir", subtotal);
                Amount("Popust", -deduct);
            }
            Printer.BoldMode(true);
            Amount("UKUPNO", total);
            Printer.BoldMode(false);

            if (products.Any(x => x.TaxRate != 0))
            {
                Printer.Separator();
                Printer.Columns2("PDV stopa     Osnovica", "PDV");
                foreach (var group in products.GroupBy(x => (decimal)x.TaxRate).OrderBy(x => x.Key))
                {
                    var groupTotal = group.Sum(LineTotal);
                    if (subtotal != 0) groupTotal = Math.Round(groupTotal * total / subtotal, 2);
                    var osnovica = groupTotal.CenaBezPDV(group.Key);
                    Printer.Columns2($"{PrintFormat.Kolicina(group.Key),6}% {PrintFormat.Iznos(osnovica),14}", PrintFormat.Iznos(groupTotal - osnovica));
                }
            }

            if (bill.PayInfos != null && bill.PayInfos.Any())
            {
                Printer.Separator();
                foreach (var pay in bill.PayInfos)
                    Amount(PrintFormat.NacinPlacanja(pay.Type), pay.Amt);
            }
            if (bill.ReceivedMoney != 0)
            {
                Amount("Primljeno", (decimal)bill.ReceivedMoney);
                Amount("Kusur", (decimal)bill.ReceivedMoney - total);
            }

            if (bill.BuyerInfo != null)
            {
                Printer.Separator();
                Printer.AppendLine("Kupac:");
                Line(bill.BuyerInfo.Name);
                Line("PIB: ", bill.BuyerInfo.Pib);
                Line(Spoji(bill.BuyerInfo.Address, bill.BuyerInfo.Town));
            }

            if (!string.IsNullOrWhiteSpace(bill.Ikof))
            {
                Printer.Separator();
                Line("IKOF: ", bill.Ikof);
                Line("JIKR: ", bill.Jikr);
                Printer.Qr(FiskalniQr.Url(bill.Demo, bill.Ikof, shop.TaxNumber, bill.OrderDate, bill.InvOrdNum,
                    shop.BusinessUnitCode, shop.TcrCode, bill.SoftwareCode, total), Printer.Columns == 48 ? 300 : 400);
            }

            if (!string.IsNullOrWhiteSpace(bill.ReceiptFooter))
            {
                Printer.NewLine();
                Printer.AlignCenter();
                Printer.AppendLine(bill.ReceiptFooter);
                Printer.AlignLeft();
            }
            Printer.NewLines(3);
        }
    }
}
