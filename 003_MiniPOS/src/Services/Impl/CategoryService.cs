/*
 * Passes category work through to the repository for the UI: queries come back as
 * ObservableCollection for binding, inserts, updates and imports go straight to the repository,
 * and deletion is a soft delete done as an update.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Threading.Tasks;
using MiniPOS.Entity;
using MiniPOS.Extensions;
using MiniPOS.Helpers;
using MiniPOS.Infrastructure.Repository;

namespace MiniPOS.Services.Impl {
  public class CategoryService : ICategoryService {
    private readonly ICategoryRepository _categoryRepository;

    public CategoryService(ICategoryRepository categoryRepository) {
      _categoryRepository = categoryRepository;
    }

    /// <summary>
    /// A null result from the repository becomes an empty collection, so callers can bind without a
    /// null check.
    /// </summary>
    public async Task<ObservableCollection<Category>> GetAllCategoryAsync(Expression<Func<Category, bool>> expression) {
      var collection = await _categoryRepository.GetAsync(expression);
      if (collection != null)
        return collection.ToObservableCollection();
      return new ObservableCollection<Category>();
    }

    public async Task<string> InsertCategoryAsync(Category category) {
      return await _categoryRepository.AddAsync(category);
    }

    public async Task UpdateCategoryAsync(Category category) {
      await _categoryRepository.UpdateAsync(category);
    }

    /// <summary>
    /// The row is kept, flagged Deleted.Yes and stamped with local time, and UpdateAsync persists
    /// both changes.
    /// </summary>
    public async Task DeleteCategoryAsync(Category category) {
      category.Deleted = (int)Deleted.Yes;
      category.UpdatedDate = DateTimeHelpers.GetDate(DateTime.UtcNow.ToLocalTime());
      await _categoryRepository.UpdateAsync(category);
    }

    public async Task<int> ImportCategoryAsync(IEnumerable<Category> categories) {
      return await _categoryRepository.AddRangeAsync(categories);
    }
  }
}
