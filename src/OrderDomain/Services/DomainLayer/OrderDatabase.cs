/*
 * Runs parameterized SQL against the SQLite order database, opening a new connection for each call
 * and disposing it before returning. Query reads every row through the caller's mapper into a
 * list, and Execute returns the count of changed rows. The shared UserOrders text and the ToOrder
 * mapper give the order services one ownership rule and one row shape. Parameters arrive as
 * alternating name and value arguments.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using Mono.Data.Sqlite;
using OrderDomain.Model.DomainLayer.Entities;

namespace OrderDomain.Services.DomainLayer
{
    /// <summary>
    /// The ePS order database (SQLite, connection string "OrderDb" in Web.config). Every value goes
    /// in as a parameter.
    /// </summary>
    internal static class OrderDatabase
    {
        /// <summary>
        /// The orders of @userId: those the user is the buyer of, and those whose buyer is in the
        /// user's section.
        /// </summary>
        public const string UserOrders =
            "SELECT o.OrderNo, o.OrderVer, o.OrderDate, o.Status, o.StatusBuy FROM Orders o " +
            "JOIN Users buyer ON buyer.UserId = o.BuyerId JOIN Users me ON me.UserId = @userId " +
            "WHERE (o.BuyerId = me.UserId OR buyer.Section = me.Section)";

        public static List<T> Query<T>(string sql, Func<IDataRecord, T> map, params object[] nameValuePairs)
        {
            var rows = new List<T>();
            using (var connection = Open())
            using (var command = Command(connection, sql, nameValuePairs))
            using (var reader = command.ExecuteReader())
            {
                // Every row is copied out before the reader and connection close, so the list
                // stays usable afterwards; map must read the record during its call, because the
                // reader then moves on.
                while (reader.Read())
                    rows.Add(map(reader));
            }
            return rows;
        }

        public static int Execute(string sql, params object[] nameValuePairs)
        {
            using (var connection = Open())
            using (var command = Command(connection, sql, nameValuePairs))
            {
                return command.ExecuteNonQuery();
            }
        }

        public static Main ToOrder(IDataRecord record)
        {
            // SQLite returns integers as Int64 and may store dates as text, so Convert is used
            // rather than casts. OrderNo and OrderVer must not be NULL, because casting DBNull to
            // string throws InvalidCastException.
            return new Main
            {
                OrderNo = (string)record["OrderNo"],
                OrderVer = (string)record["OrderVer"],
                OrderDate = Convert.ToDateTime(record["OrderDate"]),
                Status = Convert.ToInt32(record["Status"]),
                StatusBuy = Convert.ToInt32(record["StatusBuy"])
            };
        }

        static SqliteConnection Open()
        {
            // The OrderDb entry must exist, otherwise the indexer gives null and reading
            // ConnectionString throws.
            var connection = new SqliteConnection(ConfigurationManager.ConnectionStrings["OrderDb"].ConnectionString);
            connection.Open();
            return connection;
        }

        static SqliteCommand Command(SqliteConnection connection, string sql, object[] nameValuePairs)
        {
            var command = new SqliteCommand(sql, connection);
            // Even positions hold names and odd positions hold values, so ("@userId", "u1",
            // "@orderNo", "42") adds two parameters. An odd count makes i + 1 run past the end and
            // throws IndexOutOfRangeException.
            for (var i = 0; i < nameValuePairs.Length; i += 2)
                command.Parameters.AddWithValue((string)nameValuePairs[i], nameValuePairs[i + 1]);
            return command;
        }
    }
}
