using System.Data.SQLite;
using PeltaLin.Domain.Objects;
using Xunit;

namespace Tests.Checkout
{
    /// <summary>The thread connection the providers read through.</summary>
    [Collection("Database")]
    public class DBThreadConnectionTests
    {
        [Fact]
        public void NestedReadersShareTheThreadConnection()
        {
            using (var db = new CheckoutDb())
            {
                db.Insert("userview", new { userId = 1, parentUserId = 5 });
                db.Insert("userview", new { userId = 2, parentUserId = 6 });
                DBThreadConnection outerConnection = DBThreadConnection.GetThreadConnection(Databases.AllData, 5000);
                using (var outer = new DBThreadDataReader(outerConnection, outerConnection.SetCommand("select userId from userview order by userId")))
                {
                    Assert.True(outer.Read());
                    DBThreadConnection innerConnection = DBThreadConnection.GetThreadConnection(Databases.AllData, 5000);
                    using (var inner = new DBThreadDataReader(innerConnection, innerConnection.SetCommand("select parentUserId from userview where userId = @u", new SQLiteParameter("@u", outer["USERID"]))))
                    {
                        Assert.True(inner.Read());
                        Assert.Equal(5L, inner["parentUserId"]);
                    }
                    Assert.Same(outerConnection, innerConnection);
                    Assert.True(outer.Read());
                    Assert.Equal(2L, outer["userId"]);
                }
            }
        }

        [Fact]
        public void FailedQueryReleasesItsConnection()
        {
            using (new CheckoutDb())
            {
                DBThreadConnection failed = DBThreadConnection.GetThreadConnection(Databases.AllData, 5000);

                Assert.Throws<SQLiteException>(() => new DBThreadDataReader(failed, failed.SetCommand("select nothing from nowhere")));

                using (DBThreadConnection next = DBThreadConnection.GetThreadConnection(Databases.AllData, 5000))
                    Assert.NotSame(failed, next);
            }
        }
    }
}
