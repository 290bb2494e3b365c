// Replacement for iBATIS.NET's ISqlMapper and ISqlMapSession (not served by NuGet), written from their callers in Dao.cs and DaoFactory.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading;
using IBatisNet.DataMapper.MappedStatements;
using IBatisNet.DataMapper.Scope;

namespace IBatisNet.DataMapper
{
    public interface ISqlMapSession
    {
        IDbConnection Connection { get; }
        IDbTransaction Transaction { get; }
    }

    public interface ISqlMapper
    {
        bool IsSessionStarted { get; }
        ISqlMapSession LocalSession { get; }
        void OpenConnection();
        void CloseConnection();
        void BeginTransaction();
        void CommitTransaction();
        void RollBackTransaction();
        IMappedStatement GetMappedStatement(string id);
        T QueryForObject<T>(string statementName, object parameterObject);
        object QueryForObject(string statementName, object parameterObject);
        IList<T> QueryForList<T>(string statementName, object parameterObject);
        object Insert(string statementName, object parameterObject);
        int Update(string statementName, object parameterObject);
    }

    public class SqlMapper : ISqlMapper
    {
        private class SqlMapSession : ISqlMapSession
        {
            public IDbConnection Connection { get; set; }
            public IDbTransaction Transaction { get; set; }
        }

        private readonly Type connectionClass;
        private readonly string connectionString;
        private readonly Dictionary<string, IMappedStatement> statements;
        private readonly ThreadLocal<SqlMapSession> session = new ThreadLocal<SqlMapSession>();

        public SqlMapper(Type connectionClass, string connectionString, Dictionary<string, IMappedStatement> statements)
        {
            this.connectionClass = connectionClass;
            this.connectionString = connectionString;
            this.statements = statements;
        }

        public bool IsSessionStarted
        {
            get { return session.Value != null; }
        }

        public ISqlMapSession LocalSession
        {
            get { return session.Value; }
        }

        /// <summary>
        /// 현재 스레드의 세션 시작(연결 열기)
        /// </summary>
        public void OpenConnection()
        {
            IDbConnection connection = (IDbConnection)Activator.CreateInstance(connectionClass);
            connection.ConnectionString = connectionString;
            connection.Open();
            // An open session already on this thread is replaced here without error, whereas
            // iBATIS.NET's OpenConnection throws when a session is already started.
            session.Value = new SqlMapSession { Connection = connection };
        }

        public void BeginTransaction()
        {
            // A session opened beforehand is reused for the transaction here, whereas iBATIS.NET's
            // BeginTransaction throws when the thread already has a session.
            if (!IsSessionStarted) OpenConnection();
            session.Value.Transaction = session.Value.Connection.BeginTransaction();
        }

        public void CommitTransaction()
        {
            session.Value.Transaction.Commit();
            CloseConnection();
        }

        public void RollBackTransaction()
        {
            session.Value.Transaction.Rollback();
            CloseConnection();
        }

        /// <summary>
        /// 현재 스레드의 세션 종료(연결 닫기)
        /// </summary>
        public void CloseConnection()
        {
            session.Value.Connection.Dispose();
            session.Value = null;
        }

        public IMappedStatement GetMappedStatement(string id)
        {
            IMappedStatement statement;
            // An unknown id throws ArgumentException in this stub, where iBATIS.NET throws its own
            // DataMapperException.
            if (!statements.TryGetValue(id, out statement)) throw new ArgumentException("No statement named " + id);
            return statement;
        }

        public T QueryForObject<T>(string statementName, object parameterObject)
        {
            return Query(statementName, parameterObject, typeof(T), true).Select(Cast<T>).FirstOrDefault();
        }

        public object QueryForObject(string statementName, object parameterObject)
        {
            return Query(statementName, parameterObject, GetMappedStatement(statementName).Statement.ResultClass, true).FirstOrDefault();
        }

        public IList<T> QueryForList<T>(string statementName, object parameterObject)
        {
            return Query(statementName, parameterObject, typeof(T), false).Select(Cast<T>).ToList();
        }

        public object Insert(string statementName, object parameterObject)
        {
            // The result is whatever the command's first column of its first row holds, whereas
            // iBATIS.NET's Insert returns the value produced by the statement's selectKey, or null
            // without one.
            object id = Execute(statementName, parameterObject, command => command.ExecuteScalar());
            return id is DBNull ? null : id;
        }

        public int Update(string statementName, object parameterObject)
        {
            return Execute(statementName, parameterObject, command => command.ExecuteNonQuery());
        }

        private List<object> Query(string statementName, object parameterObject, Type resultClass, bool first)
        {
            return Execute(statementName, parameterObject, command =>
            {
                List<object> rows = new List<object>();
                using (IDataReader reader = command.ExecuteReader())
                {
                    while ((!first || rows.Count == 0) && reader.Read()) rows.Add(Map(reader, resultClass));
                }
                return rows;
            });
        }

        /// <summary>
        /// 세션(없으면 새 연결)에서 구문 실행
        /// </summary>
        private TResult Execute<TResult>(string statementName, object parameterObject, Func<IDbCommand, TResult> execute)
        {
            bool own = !IsSessionStarted;
            if (own) OpenConnection();
            try
            {
                IMappedStatement statement = GetMappedStatement(statementName);
                RequestScope scope = statement.Statement.Sql.GetRequestScope(statement, parameterObject, session.Value);
                statement.PreparedCommand.Create(scope, session.Value, statement.Statement, parameterObject);
                using (scope.IDbCommand)
                {
                    return execute(scope.IDbCommand);
                }
            }
            finally
            {
                if (own) CloseConnection();
            }
        }

        /// <summary>
        /// 한 행을 단일값(첫 열), Hashtable 또는 클래스(속성명)로 변환
        /// </summary>
        private static object Map(IDataRecord record, Type resultClass)
        {
            if (resultClass == typeof(object) || Type.GetTypeCode(resultClass) != TypeCode.Object)
            {
                return ToType(record.GetValue(0), resultClass);
            }
            object result = Activator.CreateInstance(resultClass);
            for (int i = 0; i < record.FieldCount; i++)
            {
                if (result is Hashtable)
                {
                    ((Hashtable)result)[record.GetName(i)] = ToType(record.GetValue(i), null);
                    continue;
                }
                PropertyInfo property = resultClass.GetProperty(record.GetName(i), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (property != null) property.SetValue(result, ToType(record.GetValue(i), property.PropertyType));
            }
            return result;
        }

        private static T Cast<T>(object row)
        {
            return row == null ? default(T) : (T)row;
        }

        private static object ToType(object value, Type type)
        {
            if (value is DBNull) return null;
            if (type == null || type == typeof(object)) return value;
            return Convert.ChangeType(value, Nullable.GetUnderlyingType(type) ?? type);
        }
    }
}
