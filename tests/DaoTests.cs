/*
 * Checks that DaoFactory.Instance is one mapper shared across threads and holding the GetLastID
 * statement, and that a new Dao answers each query, save, insert, delete and helper call with null
 * or zero.
 */
using System.Collections;
using System.Threading;
using GARVEDOR.Frame;
using IBatisNet.DataMapper;
using Xunit;

namespace GARVEDOR.Frame.Tests
{
    public class DaoTests
    {
        [Fact]
        public void InstanceIsOneMapperWithTheShippedMaps()
        {
            ISqlMapper mapper = null;
            // Reading Instance on another thread and comparing it with this thread's value checks
            // that the mapper is not created per thread.
            Thread other = new Thread(() => mapper = DaoFactory.Instance);
            other.Start();
            other.Join();
            Assert.Same(mapper, DaoFactory.Instance);
            Assert.NotNull(mapper.GetMappedStatement("GetLastID"));
        }

        [Fact]
        public void RefusedLicenceAnswersNullOrZero()
        {
            Dao dao = new Dao();
            Assert.Null(dao.Get<int>("GetLastID", new Hashtable()));
            Assert.Equal(0, dao.Save("GetLastID"));
            Assert.Null(dao.Insert("GetLastID"));
            Assert.Equal(0, dao.Delete("GetLastID", 1));
            Assert.Equal(0, dao.GetLastID());
            Assert.Null(dao.QueryForDataTable("GetLastID", null));
            Assert.Null(dao.IsNull(null, "x"));
        }
    }
}
