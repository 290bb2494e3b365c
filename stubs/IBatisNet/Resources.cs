// Replacement for iBATIS.NET's Resources (not served by NuGet), written from its caller in DaoFactory.cs.
using System;
using System.IO;
using System.Xml;

namespace IBatisNet.Common.Utilities
{
    public static class Resources
    {
        /// <summary>
        /// XML 파일 읽기: 현재 폴더에 없는 상대경로는 애플리케이션 기본 폴더에서 찾음
        /// </summary>
        public static XmlDocument GetConfigAsXmlDocument(string resource)
        {
            if (!File.Exists(resource)) resource = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, resource);
            XmlDocument document = new XmlDocument();
            document.Load(resource);
            return document;
        }
    }
}
