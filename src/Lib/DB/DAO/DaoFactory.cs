/*
 * Builds one shared iBATIS.NET ISqlMapper on first use and hands the same instance to every
 * caller. The SQL map config file name comes from the "configpath" app setting: for "Dev" the path
 * is "./bin/Mybatis/SqlMapDev.config", and a missing setting gives "./bin/Mybatis/SqlMap.config".
 */
using IBatisNet.DataMapper;
using IBatisNet.DataMapper.Configuration;
using System;
using IBatisNet.Common.Utilities;
using System.Web.Configuration;

namespace GARVEDOR.Frame
{
    public class DaoFactory
    {
        private static string _ConfigPath;
        /// <summary>
        /// 현재 버전 경로
        /// </summary>
        private static string ConfigPath
        {
            get
            {
                // A missing setting leaves the field null, so the setting is read again on each
                // later access until a value is found.
                if(_ConfigPath == null)
                {
                    _ConfigPath = WebConfigurationManager.AppSettings["configpath"];
                }
                return _ConfigPath;
            }
            set { _ConfigPath = value; }
        }

        private static object syncLock = new Object();
        public static ISqlMapper Instance
        {
            get
            {
                try
                {
                    if (mapper == null)
                    {
                        lock (syncLock)
                        {
                            // The second null check inside the lock stops a thread that waited on
                            // syncLock from building a second mapper.
                            if (mapper == null)
                            {
                                DomSqlMapBuilder builder = new DomSqlMapBuilder();
                                var doc = Resources.GetConfigAsXmlDocument("./bin/Mybatis/SqlMap" + ConfigPath + ".config");
                                // If Configure throws, mapper stays null and the next access tries
                                // to build it again.
                                mapper = builder.Configure(doc);
                            }
                        }
                    }

                    return mapper;
                }
                catch { throw; }
            }
        }
        static ISqlMapper mapper = null;
    }
}
