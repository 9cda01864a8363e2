/*
 * Sets up two-way AutoMapper mappings between the MiniPOS entity classes, their DTOs and the bill
 * DTOs. The constructor first sets how nulls are handled and then calls MapirajPos, which declares
 * every map. Most entity maps only rename the entity's CreatedDateValue and UpdatedDateValue (and
 * other *Value dates) to the DTO's date members, and ReverseMap adds the DTO-to-entity direction.
 * The bill maps convert an Order entity or API OrderDto to and from BillDto. Their line and
 * payment collections are filled through the detail and payment maps declared in the same method.
 */
using System.Linq;
using AutoMapper;
using DataModel.DTO;
using DataModel.DTO.Apis;
using Fiskalizacija.Models;
using MiniPOS.Entity;
using MiniPOS.Helpers;
using MiniPOS.Models;

namespace MiniPOS.Automap
{
    /// <summary>
    /// AutoMapper profile whose maps are all declared in the constructor, so they take effect once
    /// the profile is added to a mapper configuration.
    /// </summary>
    public class AutomapperProfilePos : Profile
    {
        public AutomapperProfilePos()
        {
            // With AllowNullCollections set, a null source collection such as OrderDetails maps to
            // null instead of an empty collection.
            AllowNullCollections = true;
            // With AllowNullDestinationValues set, null source values stay null in the destination
            // instead of being replaced with default objects.
            AllowNullDestinationValues = true;
            MapirajPos();
        }

        /// <summary>
        /// AutoMapper resolves nested maps when the configuration is built, so the order of the
        /// CreateMap calls below does not matter.
        /// </summary>
        void MapirajPos()
        {
            // Destination members without an accessible setter are ignored in the forward map so
            // that configuration validation does not report them as unmapped; ReverseMap adds the
            // entity-to-DTO direction.
            CreateMap<ProductInSaleOrderDto,ProductInSaleOrder>().IgnoreAllPropertiesWithAnInaccessibleSetter().ReverseMap();
            CreateMap<ProductInPurchaseOrderDto,ProductInPurchaseOrder>().IgnoreAllPropertiesWithAnInaccessibleSetter().ReverseMap();
            // ReverseMap turns each simple member rename into its opposite, so
            // CategoryDto.CreatedDate is written back to Category.CreatedDateValue.
            CreateMap<MiniPOS.Entity.Category,CategoryDto>()
                .ForMember(dest => dest.CreatedDate, src => src.MapFrom(s => s.CreatedDateValue))
                .ForMember(dest => dest.UpdatedDate, src => src.MapFrom(s => s.UpdatedDateValue)).ReverseMap();
            
            CreateMap<MiniPOS.Entity.Unit,UnitDto>()
            .ForMember(dest => dest.CreatedDate, src => src.MapFrom(s => s.CreatedDateValue))
            .ForMember(dest => dest.UpdatedDate, src => src.MapFrom(s => s.UpdatedDateValue)).ReverseMap();
            
            CreateMap<MiniPOS.Entity.Tax,TaxDto>()
            .ForMember(dest => dest.CreatedDate, src => src.MapFrom(s => s.CreatedDateValue))
            .ForMember(dest => dest.UpdatedDate, src => src.MapFrom(s => s.UpdatedDateValue))
            .ReverseMap();

            // Besides the dates, Deposit renames CashAmt to Amount and Description to FCDC. For
            // example, CashAmt 50 becomes Amount 50, and the reverse map writes Amount back to
            // CashAmt.
            CreateMap<MiniPOS.Entity.Deposit, DepositDto>()
                .ForMember(dest => dest.Amount, src => src.MapFrom(s => s.CashAmt))
                .ForMember(dest => dest.FCDC, src => src.MapFrom(s => s.Description))
                .ForMember(dest => dest.CreatedDate, src => src.MapFrom(s => s.CreatedDateValue))
                .ForMember(dest => dest.UpdatedDate, src => src.MapFrom(s => s.UpdatedDateValue)).ReverseMap(); 
            
            CreateMap<MiniPOS.Entity.Supplier,SupplierDto>()
            .ForMember(dest => dest.CreatedDate, src => src.MapFrom(s => s.CreatedDateValue))
            .ForMember(dest => dest.UpdatedDate, src => src.MapFrom(s => s.UpdatedDateValue)).ReverseMap();
            
            CreateMap<MiniPOS.Entity.Customer,CustomerDto>()
            .ForMember(dest => dest.CreatedDate, src => src.MapFrom(s => s.CreatedDateValue))
            .ForMember(dest => dest.UpdatedDate, src => src.MapFrom(s => s.UpdatedDateValue)).ReverseMap();
            
            CreateMap<MiniPOS.Entity.Product,ProductDto>()
            .ForMember(dest => dest.CreatedDate, src => src.MapFrom(s => s.CreatedDateValue))
            .ForMember(dest => dest.UpdatedDate, src => src.MapFrom(s => s.UpdatedDateValue)).ReverseMap();
            
            // The entity's Discount, OrderNumber and OrderDateValue are renamed to DiscountAmount,
            // OrderNo and OrderDate in the API DTO, in both directions.
            CreateMap<MiniPOS.Entity.Order,DataModel.DTO.Apis.OrderDto>()
                .ForMember(dest => dest.DiscountAmount, src => src.MapFrom(s => s.Discount))
                .ForMember(dest => dest.OrderNo, src => src.MapFrom(s => s.OrderNumber))
                .ForMember(dest => dest.OrderDate, src => src.MapFrom(s => s.OrderDateValue))
                .ForMember(dest => dest.UpdatedDate, src => src.MapFrom(s => s.UpdatedDateValue))
                .ForMember(dest => dest.CreatedDate, src => src.MapFrom(s => s.CreatedDateValue))
                .ReverseMap();
            
            CreateMap<MiniPOS.Entity.OrderDetail,DataModel.DTO.Apis.OrderDetailDto>()
                .ForMember(dest => dest.UpdatedDate, src => src.MapFrom(s => s.UpdatedDateValue))
                .ForMember(dest => dest.CreatedDate, src => src.MapFrom(s => s.CreatedDateValue))
                .ReverseMap();
            
             CreateMap<MiniPOS.Entity.OrderPayment,DataModel.DTO.Apis.OrderPaymentDto>()
                 .ForMember(dest => dest.UpdatedDate, src => src.MapFrom(s => s.UpdatedDateValue))
                 .ForMember(dest => dest.CreatedDate, src => src.MapFrom(s => s.CreatedDateValue))
                 .ReverseMap();

             CreateMap<MiniPOS.Entity.PurchaseOrder,PurchaseOrderDto>()
                 .ForMember(dest => dest.PurchaseOrderDate, src => src.MapFrom(s => s.PurchaseOrderDateValue))
                 .ForMember(dest => dest.UpdatedDate, src => src.MapFrom(s => s.UpdatedDateValue))
                 .ForMember(dest => dest.CreatedDate, src => src.MapFrom(s => s.CreatedDateValue))
                 .ReverseMap();
            
             CreateMap<MiniPOS.Entity.PurchaseOrderDetail,PurchaseOrderDetailDto>()
                 .ForMember(dest => dest.UpdatedDate, src => src.MapFrom(s => s.UpdatedDateValue))
                 .ForMember(dest => dest.CreatedDate, src => src.MapFrom(s => s.CreatedDateValue))
                 .ReverseMap();

             // BillLineDto maps by matching member names only. The Order/BillDto maps below use
             // this map for each element of OrderDetails and BillLines.
             CreateMap<MiniPOS.Entity.OrderDetail,BillLineDto>().ReverseMap();
             // The payment map is used for each element of OrderPayments and BillPayments in the
             // bill maps.
             CreateMap<MiniPOS.Entity.OrderPayment,BillPaymentDto>()
                 .ForMember(dest => dest.PaymentType, src => src.MapFrom(s => s.PaymentType))
                 .ReverseMap();

             // This map is one-way: BillDto to Order. The opposite direction is declared
             // separately below because it maps some members differently. OrderDate is passed
             // through DateTimeHelpers.GetDate, IsVoid sets Stornirano, and BillLines and
             // BillPayments become OrderDetails and OrderPayments through the reverse detail and
             // payment maps.
             CreateMap<BillDto,MiniPOS.Entity.Order>()
                 .ForMember(dest => dest.Discount, src => src.MapFrom(s => s.DiscountAmount))
                 .ForMember(dest => dest.OrderNumber, src => src.MapFrom(s => s.OrderNo))
                 .ForMember(dest => dest.Cash, src => src.MapFrom(s => s.CashInvoice))
                 .ForMember(dest => dest.OrderNumber, src => src.MapFrom(s => s.InvNum))
                 .ForMember(dest => dest.Broj, src => src.MapFrom(s => s.InvOrdNum))
                 .ForMember(dest => dest.OrderDate, src => src.MapFrom(s => DateTimeHelpers.GetDate(s.OrderDate)))
                 .ForMember(dest => dest.Stornirano, src => src.MapFrom(s => s.IsVoid))
                 .ForMember(dest => dest.TableNo, src => src.MapFrom(s => s.TableNo))
                 .ForMember(dest => dest.IsOffLine, src => src.MapFrom(s => s.IsOffLine))
                 .ForMember(dest => dest.OrderDetails, src => src.MapFrom(s => s.BillLines))
                 .ForMember(dest => dest.OrderPayments, src => src.MapFrom(s => s.BillPayments));

             // InvNum and OrderNo both take OrderNumber, and InvOrdNum takes Broj, so an order
             // numbered 42 gives a bill where OrderNo and InvNum are both 42.
             CreateMap<MiniPOS.Entity.Order,BillDto>()
                 .ForMember(dest => dest.DiscountAmount, src => src.MapFrom(s => s.Discount))
                 .ForMember(dest => dest.OrderNo, src => src.MapFrom(s => s.OrderNumber))
                 .ForMember(dest => dest.CashInvoice, src => src.MapFrom(s => s.Cash))
                 .ForMember(dest => dest.InvNum, src => src.MapFrom(s => s.OrderNumber))
                 .ForMember(dest => dest.InvOrdNum, src => src.MapFrom(s => s.Broj))
                 .ForMember(dest => dest.OrderDate, src => src.MapFrom(s => s.OrderDateValue))
                 .ForMember(dest => dest.IsVoid, src => src.MapFrom(s => s.Stornirano))
                 .ForMember(dest => dest.TableNo, src => src.MapFrom(s => s.TableNo))
                 .ForMember(dest => dest.IsOffLine, src => src.MapFrom(s => s.IsOffLine))
                 .ForMember(dest => dest.CorrectiveInvoice, src => src.MapFrom(s => s.IsCorrective == true ? new CorrectiveInvoiceDto() : null))
                 .ForMember(dest => dest.BillLines, src => src.MapFrom(s => s.OrderDetails))
                 .ForMember(dest => dest.BillPayments, src => src.MapFrom(s => s.OrderPayments));

             // Used for each element when the OrderDto-to-BillDto map below copies OrderDetails
             // into BillLines.
             CreateMap<DataModel.DTO.Apis.OrderDetailDto,BillLineDto>().ReverseMap();
             // Used for each element when the OrderDto-to-BillDto map copies OrderPayments into
             // BillPayments.
             CreateMap<DataModel.DTO.Apis.OrderPaymentDto,BillPaymentDto>()
                 .ForMember(dest => dest.PaymentType, src => src.MapFrom(s => s.PaymentType))
                 .ReverseMap();

             // Mirrors the entity-to-bill map for API orders. InvNum is copied from OrderNo, so
             // both carry the same number.
             CreateMap<DataModel.DTO.Apis.OrderDto,BillDto>()
                 .ForMember(dest => dest.DiscountAmount, src => src.MapFrom(s => s.DiscountAmount))
                 .ForMember(dest => dest.OrderNo, src => src.MapFrom(s => s.OrderNo))
                 .ForMember(dest => dest.CashInvoice, src => src.MapFrom(s => s.CashInvoice))
                 .ForMember(dest => dest.InvNum, src => src.MapFrom(s => s.OrderNo))
                 .ForMember(dest => dest.InvOrdNum, src => src.MapFrom(s => s.Broj))
                 .ForMember(dest => dest.OrderDate, src => src.MapFrom(s => s.OrderDate))
                 .ForMember(dest => dest.BillLines, src => src.MapFrom(s => s.OrderDetails))
                 .ForMember(dest => dest.BillPayments, src => src.MapFrom(s => s.OrderPayments))
                 .ReverseMap();
        }
    }
}
