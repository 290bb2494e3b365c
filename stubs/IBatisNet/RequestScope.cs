// Replacement for iBATIS.NET's RequestScope (not served by NuGet), written from its caller in Dao.cs.
using System.Collections.Generic;
using System.Data;

namespace IBatisNet.DataMapper.Scope
{
    public class RequestScope
    {
        public RequestScope()
        {
            ParameterNames = new List<string>();
        }

        public IDbCommand IDbCommand { get; set; }
        internal string PreparedSql { get; set; }
        internal List<string> ParameterNames { get; private set; }
    }
}
