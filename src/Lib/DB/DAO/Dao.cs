using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Data;
using IBatisNet.DataMapper;
using IBatisNet.DataMapper.MappedStatements;
using IBatisNet.DataMapper.Scope;
using System.Security.Cryptography;
using System.Web.Configuration;

namespace GARVEDOR.Frame
{
    /// <summary>
    /// Every public and protected member first checks islicensed. When it is false, queries and
    /// transaction calls never run, and callers get null, 0 or default(T). Only the constructor
    /// sets the flag.
    /// </summary>
    public class Dao
    {
        private bool islicensed = false;

        /// <summary>
        /// Turns text into base64 AES output. The passphrase and salt are fixed, so the same text
        /// always gives the same string, which lets the constructor's query compare it. Example: 5
        /// characters become 10 UTF-16 bytes, padded to one 16-byte block, giving 24 base64
        /// characters.
        /// </summary>
        private string EncString(string text)
        {
            byte[] tmp = Encoding.Unicode.GetBytes(text);
            // The salt is the passphrase's length written as ASCII decimal digits. It changes only
            // if that length changes.
            byte[] iVector = Encoding.ASCII.GetBytes(("SECRET".Length).ToString());
            PasswordDeriveBytes pdb = new PasswordDeriveBytes("SECRET", iVector);
            Rijndael rijn = Rijndael.Create();
            // PasswordDeriveBytes continues one byte stream across GetBytes calls, so the key must
            // be taken before the IV. Swapping these two lines changes both values.
            rijn.Key = pdb.GetBytes(32); //AES-256인 경우 32, AES-128인 경우 16
            rijn.IV = pdb.GetBytes(16);
            ICryptoTransform encryptor = rijn.CreateEncryptor(rijn.Key, rijn.IV);
            MemoryStream memStream = new MemoryStream();
            CryptoStream crStream = new CryptoStream(memStream, encryptor, CryptoStreamMode.Write);
            crStream.Write(tmp, 0, tmp.Length);
            // Writes the final padded block. ToArray must come after it, or the last block is
            // missing.
            crStream.FlushFinalBlock();
            byte[] encrypt = memStream.ToArray();
            memStream.Close();
            crStream.Close();
            string filecontent = Convert.ToBase64String(encrypt);
            return filecontent;
        }

        public Dao()
        {
            // A missing or empty setting skips the query and leaves the instance unlicensed.
            var daokey = WebConfigurationManager.AppSettings["daokey"];
            if (!string.IsNullOrEmpty(daokey))
            {
                // This is the first DaoFactory.Instance access for a new Dao, so mapper
                // configuration errors surface here. Only a result of exactly 1 sets the flag.
                if (DaoFactory.Instance.QueryForObject<int>("sys.npsystem", EncString(daokey)) == 1)
                {
                    islicensed = true;
                }
            }

        }
        /// <summary>
        /// 쿼리종류별로공통처리(ID값,파리미터객체)
        /// </summary>
        /// <param name="statementName"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public DataTable QueryForDataTable(string statementName, Object param)
        {


            if (islicensed)
            {

                ISqlMapper mapper = DaoFactory.Instance;
                // Opens a connection only when no session is active. A session already started by
                // Trans() is reused and left open.
                bool isSessionLocal = !mapper.IsSessionStarted;
                if (isSessionLocal) mapper.OpenConnection();
                try
                {
                    DataTable dataTable = new DataTable(statementName);
                    ISqlMapSession session = mapper.LocalSession;

                    IMappedStatement statement = mapper.GetMappedStatement(statementName);

                    // The request scope must exist before PreparedCommand.Create fills its
                    // IDbCommand.
                    RequestScope scope = statement.Statement.Sql.GetRequestScope(statement, param, session);

                    // Prepare an IDbCommand through the built-in statement object.
                    statement.PreparedCommand.Create(scope, session, statement.Statement, param);

                    using (scope.IDbCommand)
                    {
                        // Execute the query.
                        dataTable.Load(scope.IDbCommand.ExecuteReader());
                    }

                    // The finally block still runs after this return, so a connection opened here
                    // is closed once the table is loaded.
                    return dataTable;
                }
                finally
                {
                    // 여기서 연 연결만 닫음 (트랜잭션 중인 세션은 유지)
                    if (isSessionLocal) mapper.CloseConnection();
                }
            }
            else
                return null;



        }
        /// <summary>
        /// Returns obj as a string, or value.ToString() when obj is null. If both are null this
        /// throws. DBNull is not null here: Convert.ToString turns it into an empty string.
        /// </summary>
        public string IsNull(object obj, object value)
        {
            if (islicensed)
            {
                string tmp = null;

                if (obj == null)
                {
                    tmp = value.ToString();
                }
                else
                {
                    tmp = Convert.ToString(obj);
                }

                return tmp;
            }
            else
                return null;
        }
        /// <summary>
        /// Adds "pagerange" only when pagenum is present and not "0". pagenum and pagerowsize must
        /// be boxed ints, otherwise the casts throw. A missing pagerowsize throws as well.
        /// </summary>
        private void SetPage(ref Hashtable ht)
        {
            if (islicensed)
            {
                if (ht != null && ht["pagenum"] != null && ht["pagenum"].ToString() != "0")
                {
                    if (ht["pagerange"] == null) ht.Add("pagerange", null);
                    // Builds "first and last" row numbers for the page. Example: pagenum 3 with
                    // pagerowsize 10 gives "21 and 30".
                    ht["pagerange"] = ((int)ht["pagenum"] * (int)ht["pagerowsize"] - ((int)ht["pagerowsize"] - 1)).ToString() + " and " + ((int)ht["pagenum"] * (int)ht["pagerowsize"]).ToString();
                }
            }
        }
        /// <summary>
        /// 로깅처리
        /// </summary>
        /// <param name="ex"></param>
        protected void Log(Exception ex)
        {
            if (islicensed)
            {
                Logger.Error("QueryTransaction", ex);
            }
        }


        /// <summary>
        /// 마지막으로 입력한 id값 조회
        /// </summary>
        /// <returns>id</returns>
        public Int64 GetLastID()
        {
            // The query result must be a boxed Int64, or the cast throws.
            if (islicensed)
                return (Int64)DaoFactory.Instance.QueryForObject("GetLastID", null);
            else
                return 0;
        }


        /// <summary>
        /// 단일값 조회
        /// </summary>
        /// <param name="qid">qID</param>
        /// <returns>리턴값</returns>
        /// <remarks>paging추가 상태유지가 필요치 않을 경우 함수호출 안하고 해당 DAO에서 mybatis접근하면 됨 (-1:하위 객체 존재여부, >= 0 : 하위객체수)</remarks>
        public IList<T> Get<T>(string qid, Hashtable qpr)
        {
            if (islicensed)
            {
                // Writes pagerange into the caller's own Hashtable, so the caller sees that key
                // after the call.
                SetPage(ref qpr);
                return DaoFactory.Instance.QueryForList<T>(qid, qpr);
            }
            else
                return null;
        }

        public IList<T2> Get<T, T2>(string qid, T t)
        {
            if (islicensed)
                return DaoFactory.Instance.QueryForList<T2>(qid, t);
            else
                return null;
        }
        /// <summary>
        /// 단일값 조회
        /// </summary>
        /// <param name="qid">qID</param>
        /// <returns>리턴값</returns>

        public IList<T> Get<T>(string qid, string p)
        {
            if (islicensed)
                return DaoFactory.Instance.QueryForList<T>(qid, p);
            else
                return null;
        }
        /// <summary>
        /// 단일값 조회
        /// </summary>
        /// <param name="qid">qID</param>
        /// <returns>리턴값</returns>
        public IList<T> Get<T>(string qid, int p)
        {
            if (islicensed)
                return DaoFactory.Instance.QueryForList<T>(qid, p);
            else
                return null;
        }
        /// <summary>
        /// 단일값 조회
        /// </summary>
        /// <param name="qid">qID</param>
        /// <returns>리턴값</returns>	
        public IList<T> Get<T>(string qid, Int64 p)
        {
            if (islicensed)
                return DaoFactory.Instance.QueryForList<T>(qid, p);
            else
                return null;
        }

        /// <summary>
        /// 단일값 저장
        /// </summary>
        /// <param name="qid">qID</param>
        /// <param name="p">파라메터 명</param>
        /// <returns>리턴값</returns>
        public T Save<T>(string qid, Hashtable qpr = null)
        {
            // Runs the statement through QueryForObject, so it suits statements that return a
            // value rather than a row count.
            if (islicensed)
                return DaoFactory.Instance.QueryForObject<T>(qid, qpr);
            else
                return default(T);
        }
        /// <summary>
        /// 단일값 저장
        /// </summary>
        /// <param name="qid">qID</param>
        /// <param name="p">파라메터 명</param>
        public int Save(string qid, Hashtable qpr = null)
        {
            // Runs through Update and returns the number of affected rows.
            if (islicensed)
                return DaoFactory.Instance.Update(qid, qpr);
            else
                return 0;
        }
        /// <summary>
        /// 다이나믹한 내부객체 Insert
        /// </summary>
        /// <typeparam name="T">객체타입</typeparam>
        /// <param name="qid">mybatis용 쿼리 id</param>
        /// <param name="t">객체이름</param>
        /// <returns>반영된 row수</returns>
        public int Save<T>(string qid, T t)
        {
            if (islicensed)
                return DaoFactory.Instance.Update(qid, t);
            else
                return 0;
        }

        /// <summary>
        /// 단일값 Insert
        /// </summary>
        /// <typeparam name="T">리턴타입</typeparam>
        /// <param name="qid">mybatis용 쿼리 id</param>
        /// <param name="qpr">입력용 Hashtable</param>
        /// <returns>리턴값</returns>
        public T Insert<T>(string qid, Hashtable qpr = null)
        {
            if (islicensed)
                return DaoFactory.Instance.QueryForObject<T>(qid, qpr);
            else
                return default(T);
        }
        /// <summary>
        /// 단일값 Insert
        /// </summary>
        /// <param name="qid"></param>
        /// <param name="qpr"></param>
        /// <returns></returns>
        public object Insert(string qid, Hashtable qpr = null)
        {
            if (islicensed)
                return DaoFactory.Instance.Insert(qid, qpr);
            else
                return null;
        }
        /// <summary>
        /// 다이나믹한 내부객체 Insert
        /// </summary>
        /// <typeparam name="T">객체타입</typeparam>
        /// <param name="qid">mybatis용 쿼리 id</param>
        /// <param name="t">객체이름</param>
        /// <returns>마지막으로입력된row의 ID</returns>
        public object Insert<T>(string qid, T t)
        {
            if (islicensed)
                return DaoFactory.Instance.Insert(qid, t);
            else
                return null;
        }
        /// <summary>
        /// 다이나믹한 내부객체 Insert
        /// </summary>
        /// <typeparam name="T">입력객체타입</typeparam>
        /// <typeparam name="T2">리턴객체타입</typeparam>
        /// <param name="qid">mybatis용 쿼리 id</param>
        /// <param name="t">객체이름</param>
        /// <returns>반환객체</returns>
        public T2 Insert<T, T2>(string qid, T t)
        {
            // This is a direct cast. A null result with a value-type T2 throws, and so does any
            // boxed type that differs from T2.
            if (islicensed)
                return (T2)DaoFactory.Instance.Insert(qid, t);
            else
                return default(T2);
        }
        /// <summary>
        /// 단일값 삭제
        /// </summary>
        /// <param name="qid">Mybatis Query ID</param>
        /// <param name="no">파라메터</param>
        /// <returns>영향받은 로우수</returns>
        public int Delete(string qid, int no)
        {
            // Deletes are run through Update, so the result is the affected row count.
            if (islicensed)
                return DaoFactory.Instance.Update(qid, no);
            else
                return 0;
        }
        /// <summary>
        /// 트랜젝션 시작
        /// </summary>
        protected void Trans()
        {
            if (islicensed)
            {
                // Starts a session that QueryForDataTable will not close. Commit or RollBack must
                // end it.
                DaoFactory.Instance.BeginTransaction();
            }
        }
        /// <summary>
        /// 트랜젝션 커밋
        /// </summary>
        protected void Commit()
        {
            if (islicensed)
            {
                DaoFactory.Instance.CommitTransaction();
            }
        }
        /// <summary>
        /// 트랜젝션 롤백
        /// </summary>
        protected void RollBack()
        {
            if (islicensed)
            {
                DaoFactory.Instance.RollBackTransaction();
            }
        }
    }
}
