// Replacement for iBATIS.NET's mapped statements (not served by NuGet), written from their callers in Dao.cs:
// a statement's SQL, in which #name# is bound as a parameter and $name$ is written in as text.
using System;
using System.Collections;
using System.Data;
using System.Text.RegularExpressions;
using IBatisNet.DataMapper.Scope;

namespace IBatisNet.DataMapper.MappedStatements
{
    public interface IMappedStatement
    {
        Statement Statement { get; }
        PreparedCommand PreparedCommand { get; }
    }

    public class MappedStatement : IMappedStatement
    {
        public MappedStatement(Statement statement)
        {
            Statement = statement;
            PreparedCommand = new PreparedCommand();
        }

        public Statement Statement { get; private set; }
        public PreparedCommand PreparedCommand { get; private set; }
    }

    public class Statement
    {
        public Statement(string sql, Type resultClass)
        {
            Sql = new Sql(sql);
            ResultClass = resultClass;
        }

        public Sql Sql { get; private set; }
        public Type ResultClass { get; private set; }
    }

    public class Sql
    {
        private static readonly Regex Property = new Regex(@"([#$])(\w+)\1");
        private readonly string text;

        public Sql(string text)
        {
            this.text = text;
        }

        /// <summary>
        /// $name$ 은 값으로 치환, #name# 은 파라미터 @name 으로
        /// </summary>
        public RequestScope GetRequestScope(IMappedStatement statement, object parameterObject, ISqlMapSession session)
        {
            RequestScope scope = new RequestScope();
            scope.PreparedSql = Property.Replace(text, match =>
            {
                string name = match.Groups[2].Value;
                if (match.Groups[1].Value == "$") return Convert.ToString(Value(parameterObject, name));
                if (!scope.ParameterNames.Contains(name)) scope.ParameterNames.Add(name);
                return "@" + name;
            });
            return scope;
        }

        /// <summary>
        /// 파라미터 객체의 값: Hashtable은 키, 클래스는 속성, 단일값은 그 값
        /// </summary>
        internal static object Value(object parameterObject, string name)
        {
            if (parameterObject is IDictionary) return ((IDictionary)parameterObject)[name];
            if (parameterObject == null || Type.GetTypeCode(parameterObject.GetType()) != TypeCode.Object) return parameterObject;
            return parameterObject.GetType().GetProperty(name).GetValue(parameterObject, null);
        }
    }

    public class PreparedCommand
    {
        /// <summary>
        /// 세션의 연결과 트랜잭션 위에 명령을 만들고 파라미터 바인딩
        /// </summary>
        public void Create(RequestScope request, ISqlMapSession session, Statement statement, object parameterObject)
        {
            IDbCommand command = session.Connection.CreateCommand();
            command.Transaction = session.Transaction;
            command.CommandText = request.PreparedSql;
            foreach (string name in request.ParameterNames)
            {
                IDbDataParameter parameter = command.CreateParameter();
                parameter.ParameterName = name;
                parameter.Value = Sql.Value(parameterObject, name) ?? DBNull.Value;
                command.Parameters.Add(parameter);
            }
            request.IDbCommand = command;
        }
    }
}
