// Replacement for iBATIS.NET's DomSqlMapBuilder (not served by NuGet), written from its caller in DaoFactory.cs:
// reads the providers, database and sqlMaps parts of an SqlMap config.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using IBatisNet.Common.Utilities;
using IBatisNet.DataMapper.MappedStatements;

namespace IBatisNet.DataMapper.Configuration
{
    public class DomSqlMapBuilder
    {
        /// <summary>
        /// Only these four aliases resolve here, whereas iBATIS.NET knows aliases for many more
        /// types.
        /// </summary>
        private static readonly Dictionary<string, Type> Aliases = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            { "int", typeof(int) }, { "long", typeof(long) }, { "string", typeof(string) }, { "hashtable", typeof(Hashtable) }
        };

        public ISqlMapper Configure(XmlDocument document)
        {
            XmlElement database = First(document.DocumentElement, "database");
            string providerName = First(database, "provider").GetAttribute("name");
            XmlElement provider = Resources.GetConfigAsXmlDocument(First(document.DocumentElement, "providers").GetAttribute("resource"))
                .GetElementsByTagName("provider").Cast<XmlElement>().First(p => p.GetAttribute("name") == providerName);
            Type connectionClass = Assembly.Load(provider.GetAttribute("assemblyName")).GetType(provider.GetAttribute("connectionClass"), true);

            Dictionary<string, IMappedStatement> statements = new Dictionary<string, IMappedStatement>();
            foreach (XmlElement sqlMap in document.GetElementsByTagName("sqlMap"))
            {
                // Each statement's SQL is its inner text, so nested dynamic tags are flattened
                // rather than evaluated as in iBATIS.NET.
                foreach (XmlElement node in First(Resources.GetConfigAsXmlDocument(sqlMap.GetAttribute("resource")).DocumentElement, "statements").ChildNodes.OfType<XmlElement>())
                {
                    string resultClass = node.GetAttribute("resultClass");
                    Type type = null;
                    if (resultClass != "" && !Aliases.TryGetValue(resultClass, out type)) type = Type.GetType(resultClass, true);
                    statements.Add(node.GetAttribute("id"), new MappedStatement(new Statement(node.InnerText, type)));
                }
            }
            return new SqlMapper(connectionClass, First(database, "dataSource").GetAttribute("connectionString"), statements);
        }

        private static XmlElement First(XmlElement parent, string name)
        {
            return (XmlElement)parent.GetElementsByTagName(name)[0];
        }
    }
}
