using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using MiniPOS.Entity;
using MiniPOS.Extensions;
using MiniPOS.Helpers;
using MiniPOS.Infrastructure.Repository;

namespace MiniPOS.Services.Impl {
  public class CustomerService : ICustomerService {
    private readonly ICustomerRepository _customerRepository;

    public CustomerService(ICustomerRepository customerRepository) {
      _customerRepository = customerRepository;
    }

    /// <summary>
    /// Returns null, not an empty collection, when nothing matches, so callers must check for null.
    /// </summary>
    public async Task<ObservableCollection<Customer>> GetAllCustomerAsync(Expression<Func<Customer, bool>> expression) {
      var collection = await _customerRepository.GetAsync(expression);
      if (collection != null && collection.Any())
        return collection.ToObservableCollection();
      return null;
    }
    public async Task<Customer> GetCustomerAsync(Expression<Func<Customer, bool>> expression) {
      return await _customerRepository.FindAsync(expression);      
    }

    public async Task InsertCustomerAsync(Customer customer) {
      await _customerRepository.AddAsync(customer);
    }

    public async Task UpdateCustomerAsync(Customer customer) {
      await _customerRepository.UpdateAsync(customer);
    }

    /// <summary>
    /// Soft delete: the row stays with Deleted = 1 and a local-time update stamp; its code still
    /// counts toward the next code, since no other customer may take it.
    /// </summary>
    public async Task DeleteCustomerAsync(Customer customer) {
      customer.Deleted = (int)Deleted.Yes;
      customer.UpdatedDate = DateTimeHelpers.GetDate(DateTime.UtcNow.ToLocalTime());
      await _customerRepository.UpdateAsync(customer);
    }

    public async Task<int> ImportCustomerAsync(IEnumerable<Customer> customers) {
      return await _customerRepository.AddRangeAsync(customers);
    }

    /// <summary>
    /// The next code is the highest numeric code of the customers, deleted ones too, plus one,
    /// padded to four digits: 41 gives "0042", while 12345 gives "12346" with no truncation.
    /// </summary>
    public async Task<string> GetNextCustomerCodeAsync() {
      var customers = await _customerRepository.GetAsync(x => true);
      int highestCode = customers.Select(x => int.TryParse(x.Code, out var code) ? code : 0).DefaultIfEmpty(0).Max();
      highestCode = highestCode + 1;
      return highestCode.ToString("0000");
    }
  }
}
