// Stand-in for the maker's data-access library DataProvider: only the members that
// lorlatro.AutoManager calls, over MySqlConnector against the MariaDB stand-in (Oracle mode).
// It binds :NAME parameters, works by example on the …Info classes through their attributes,
// and rewrites the two Oracle forms MariaDB cannot parse (MERGE, INSERT INTO table alias).
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace DataProvider
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ModelDescriptionAttribute : Attribute
    {
        public string TableName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class OracleDbTypeAttribute : Attribute
    {
        public OracleDbTypeAttribute(string dbType) { DbType = dbType; }
        public string DbType { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class PrimaryKeyAttribute : Attribute
    {
    }

    /// <summary>One statement run once per row: each field holds an array of Len values.</summary>
    public class BatchDMLParameter
    {
        public string rSQL;
        public int Len;
        public Dictionary<string, Array> fieldValueInfoList = new Dictionary<string, Array>();
    }

    public interface IDataProvider
    {
        DataTable ExecuteTable(string sql, object param = null);
        DataTable ExecuteTable(int pageSize, int pageIndex, string sql, object param);
        int ExecuteNonQuery(string sql, object param = null);
        Array ExecuteList(int pageSize, int pageIndex, Type type, string sql, object param);
        int BatchInsert(List<BatchDMLParameter> parameters);
        DAO GetDao();
        void HasTransaction(bool hasTransaction);
        void BeginTransaction();
        void BeginTransaction(int timeout);
        void BeginTransaction(int timeout, IsolationLevel isolationLevel);
        void CommitTransaction();
        void AbortTransaction();
    }

    public interface IDataAccess
    {
        int Insert(object obj);
    }

    public abstract class DAOBase : IDataAccess
    {
        public abstract object SelectObject(object obj);
        public abstract int Insert(object obj);
        public abstract int Update(object obj);
    }

    /// <summary>Reads and writes a table by example: the non-null properties of an …Info object.</summary>
    public class DAO : DAOBase
    {
        private readonly MySqlDataProvider provider;

        public DAO(MySqlDataProvider provider) { this.provider = provider; }

        private static string Table(Type t) => t.GetCustomAttribute<ModelDescriptionAttribute>(true).TableName;

        private static IEnumerable<PropertyInfo> Columns(Type t) =>
            t.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.CanWrite);

        private static bool IsKey(PropertyInfo p) => p.IsDefined(typeof(PrimaryKeyAttribute), true);

        private static object Value(PropertyInfo p, object obj)
        {
            object v = p.GetValue(obj, null);
            if (v is string s)
            {
                if (s.Length == 0) return null;
                var type = p.GetCustomAttribute<OracleDbTypeAttribute>(true);
                if (type != null && type.DbType == "DATE") return DateTime.Parse(s);
            }
            return v;
        }

        private static List<KeyValuePair<string, object>> Set(object obj, Func<PropertyInfo, bool> which) =>
            Columns(obj.GetType()).Where(which).Select(p => new KeyValuePair<string, object>(p.Name, Value(p, obj)))
                .Where(kv => kv.Value != null).ToList();

        private static string Where(List<KeyValuePair<string, object>> filter, Dictionary<string, object> param)
        {
            if (filter.Count == 0) return "";
            foreach (var kv in filter) param["W_" + kv.Key] = kv.Value;
            return " WHERE " + string.Join(" AND ", filter.Select(kv => kv.Key + "=:W_" + kv.Key));
        }

        public DataTable Select(object obj)
        {
            var param = new Dictionary<string, object>();
            return provider.ExecuteTable("SELECT * FROM " + Table(obj.GetType()) + Where(Set(obj, p => true), param), param);
        }

        public object[] SelectList(object obj) => SelectList(0, 0, obj);

        public object[] SelectList(int pageSize, int pageIndex, object obj)
        {
            var param = new Dictionary<string, object>();
            string sql = "SELECT * FROM " + Table(obj.GetType()) + Where(Set(obj, p => true), param);
            return (object[])provider.ExecuteList(pageSize, pageIndex, obj.GetType(), sql, param);
        }

        public int SelectCnt(object obj)
        {
            var param = new Dictionary<string, object>();
            string sql = "SELECT COUNT(1) FROM " + Table(obj.GetType()) + Where(Set(obj, p => true), param);
            return Convert.ToInt32(provider.ExecuteTable(sql, param).Rows[0][0]);
        }

        public override object SelectObject(object obj) => SelectList(obj).FirstOrDefault();

        public override int Insert(object obj)
        {
            var values = Set(obj, p => true);
            string sql = "INSERT INTO " + Table(obj.GetType()) + " (" + string.Join(",", values.Select(kv => kv.Key))
                + ") VALUES (" + string.Join(",", values.Select(kv => ":" + kv.Key)) + ")";
            return provider.ExecuteNonQuery(sql, values.ToDictionary(kv => kv.Key, kv => kv.Value));
        }

        public override int Update(object obj)
        {
            var values = Set(obj, p => !IsKey(p));
            if (values.Count == 0) return 0;
            var param = values.ToDictionary(kv => kv.Key, kv => kv.Value);
            var keys = Columns(obj.GetType()).Where(IsKey).ToList();
            string sql = "UPDATE " + Table(obj.GetType()) + " SET " + string.Join(",", values.Select(kv => kv.Key + "=:" + kv.Key))
                + " WHERE " + string.Join(" AND ", keys.Select(p => Value(p, obj) == null ? p.Name + " IS NULL" : p.Name + "=:W_" + p.Name));
            foreach (var p in keys) param["W_" + p.Name] = Value(p, obj);
            return provider.ExecuteNonQuery(sql, param);
        }

        public int Delete(object obj)
        {
            var param = new Dictionary<string, object>();
            return provider.ExecuteNonQuery("DELETE FROM " + Table(obj.GetType()) + Where(Set(obj, IsKey), param), param);
        }
    }

    public class MySqlDataProvider : IDataProvider
    {
        private readonly string connectionString;
        private bool hasTransaction = true;
        private MySqlConnection transactionConnection;
        private MySqlTransaction transaction;

        public MySqlDataProvider(string connectionString)
        {
            var builder = new MySqlConnectionStringBuilder(connectionString) { AllowUserVariables = true };
            this.connectionString = builder.ConnectionString;
        }

        public DAO GetDao() => new DAO(this);

        public void HasTransaction(bool hasTransaction) { this.hasTransaction = hasTransaction; }

        public void BeginTransaction() => BeginTransaction(0, IsolationLevel.ReadCommitted);

        public void BeginTransaction(int timeout) => BeginTransaction(timeout, IsolationLevel.ReadCommitted);

        public void BeginTransaction(int timeout, IsolationLevel isolationLevel)
        {
            if (!hasTransaction || transaction != null) return;
            transactionConnection = new MySqlConnection(connectionString);
            transactionConnection.Open();
            transaction = transactionConnection.BeginTransaction(isolationLevel);
        }

        public void CommitTransaction() => EndTransaction(true);

        public void AbortTransaction() => EndTransaction(false);

        private void EndTransaction(bool commit)
        {
            if (transaction == null) return;
            if (commit) transaction.Commit(); else transaction.Rollback();
            transactionConnection.Dispose();
            transaction = null;
            transactionConnection = null;
        }

        public DataTable ExecuteTable(string sql, object param = null) => Run(sql, param, Fill);

        public DataTable ExecuteTable(int pageSize, int pageIndex, string sql, object param) =>
            ExecuteTable(Page(sql, pageSize, pageIndex), param);

        public int ExecuteNonQuery(string sql, object param = null) => Run(sql, param, c => c.ExecuteNonQuery());

        public Array ExecuteList(int pageSize, int pageIndex, Type type, string sql, object param)
        {
            DataTable dt = ExecuteTable(pageSize, pageIndex, sql, param);
            Array list = Array.CreateInstance(type, dt.Rows.Count);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                object item = Activator.CreateInstance(type);
                foreach (DataColumn dc in dt.Columns)
                {
                    object v = dt.Rows[i][dc];
                    if (v == DBNull.Value) continue;
                    PropertyInfo p = type.GetProperty(dc.ColumnName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                    FieldInfo f = type.GetField(dc.ColumnName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                    if (p != null && p.CanWrite) p.SetValue(item, To(v, p.PropertyType), null);
                    else if (f != null) f.SetValue(item, To(v, f.FieldType));
                }
                list.SetValue(item, i);
            }
            return list;
        }

        public int BatchInsert(List<BatchDMLParameter> parameters)
        {
            int count = 0;
            foreach (BatchDMLParameter batch in parameters)
            {
                for (int i = 0; i < batch.Len; i++)
                {
                    var row = batch.fieldValueInfoList.ToDictionary(kv => kv.Key, kv => kv.Value.GetValue(i));
                    count += ExecuteNonQuery(batch.rSQL, row);
                }
            }
            return count;
        }

        private static object To(object v, Type type)
        {
            if (type == typeof(string))
                return v is DateTime d ? d.ToString("yyyy-MM-dd HH:mm:ss") : Convert.ToString(v, CultureInfo.InvariantCulture);
            return Convert.ChangeType(v, type, CultureInfo.InvariantCulture);
        }

        private static string Page(string sql, int pageSize, int pageIndex) =>
            pageSize > 0 ? sql + " LIMIT " + pageSize + " OFFSET " + (pageSize * pageIndex) : sql;

        private static DataTable Fill(MySqlCommand command)
        {
            var dt = new DataTable();
            using (var reader = command.ExecuteReader())
            {
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    string name = reader.GetName(i);
                    while (dt.Columns.Contains(name)) name += "1";
                    dt.Columns.Add(name, reader.GetFieldType(i));
                }
                var values = new object[reader.FieldCount];
                while (reader.Read())
                {
                    reader.GetValues(values);
                    dt.Rows.Add(values);
                }
            }
            dt.AcceptChanges();
            return dt;
        }

        private T Run<T>(string sql, object param, Func<MySqlCommand, T> action)
        {
            var values = Parameters(param);
            sql = Bind(Rewrite(sql), values.Keys);
            MySqlConnection connection = transaction != null ? transactionConnection : new MySqlConnection(connectionString);
            try
            {
                if (transaction == null) connection.Open();
                using (var command = new MySqlCommand(sql, connection, transaction))
                {
                    foreach (var kv in values) command.Parameters.AddWithValue("@" + kv.Key, kv.Value ?? DBNull.Value);
                    return action(command);
                }
            }
            finally
            {
                if (transaction == null) connection.Dispose();
            }
        }

        private static Dictionary<string, object> Parameters(object param)
        {
            if (param == null) return new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            if (param is IDictionary<string, object> dict) return new Dictionary<string, object>(dict, StringComparer.OrdinalIgnoreCase);
            return param.GetType().GetProperties().ToDictionary(p => p.Name, p =>
            {
                object v = p.GetValue(param, null);
                return v is string s && s.Length == 0 ? null : v;
            }, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>:NAME outside quoted text becomes @NAME for each given parameter.</summary>
        private static string Bind(string sql, ICollection<string> names)
        {
            if (names.Count == 0) return sql;
            var result = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i];
                if (c == '\'') quoted = !quoted;
                if (!quoted && c == ':')
                {
                    Match m = Regex.Match(sql.Substring(i + 1), @"^[A-Za-z_]\w*");
                    if (m.Success && names.Contains(m.Value))
                    {
                        result.Append('@').Append(m.Value);
                        i += m.Length;
                        continue;
                    }
                }
                result.Append(c);
            }
            return result.ToString();
        }

        private static readonly Regex Merge = new Regex(
            @"^\s*merge\s+into\s+(\w+)\s+(\w+)\s+using\s*\((.*)\)\s*(\w+)\s+on\s*\((.*?)\)\s+when\s+matched\s+then\s+update\s+set\s+(.*?)\s+when\s+not\s+matched\s+then\s+insert\s*\((.*?)\)\s*values\s*\((.*)\)\s*$",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);

        private static readonly Regex InsertAlias = new Regex(@"^(\s*insert\s+into\s+\w+)\s+(?!values\b|select\b)\w+\s*\(",
            RegexOptions.IgnoreCase);

        /// <summary>Oracle forms that MariaDB cannot parse, written in forms that it can.</summary>
        private static string Rewrite(string sql)
        {
            Match m = Merge.Match(sql);
            if (m.Success)
            {
                string table = m.Groups[1].Value, alias = m.Groups[2].Value, source = "(" + m.Groups[3].Value + ") " + m.Groups[4].Value;
                string on = m.Groups[5].Value;
                string columns = Regex.Replace(m.Groups[7].Value, @"\b" + alias + @"\.", "");
                return "UPDATE " + table + " " + alias + ", " + source + " SET " + m.Groups[6].Value + " WHERE " + on + ";"
                    + " INSERT INTO " + table + " (" + columns + ") SELECT " + m.Groups[8].Value + " FROM " + source
                    + " WHERE NOT EXISTS (SELECT 1 FROM " + table + " " + alias + " WHERE " + on + ")";
            }
            return InsertAlias.Replace(sql, "$1 (");
        }
    }
}
