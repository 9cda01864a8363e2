/*
 * Checks that a filter built from PredicateBuilder.True and two And calls still works as a
 * sqlite-net Where on an in-memory table. Of four rows, row 2 is removed by Deleted == 0 and row 4
 * by its null CategoryId, leaving 1 and 3. The OrderBy fixes the order for the comparison.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using MiniPOS.Extensions;
using SQLite;
using Xunit;

namespace MiniPOS.Tests.Helpers
{
    public class PredicateBuilderTests
    {
        public class Artikal
        {
            [PrimaryKey]
            public string Id { get; set; }
            public string CategoryId { get; set; }
            public int Deleted { get; set; }
        }

        [Fact]
        public void AndedFilterIsTranslatedBySqlite()
        {
            var db = new SQLiteConnection(":memory:");
            db.CreateTable<Artikal>();
            db.Insert(new Artikal { Id = "1", CategoryId = "a" });
            db.Insert(new Artikal { Id = "2", CategoryId = "a", Deleted = 1 });
            db.Insert(new Artikal { Id = "3", CategoryId = "b" });
            db.Insert(new Artikal { Id = "4" });

            Expression<Func<Artikal, bool>> filter = PredicateBuilder.True<Artikal>();
            filter = filter.And(x => x.Deleted == 0).And(x => x.CategoryId != null);

            var ids = db.Table<Artikal>().Where(filter).OrderBy(x => x.Id).Select(x => x.Id).ToList();
            Assert.Equal(new[] { "1", "3" }, ids);
        }
    }
}
