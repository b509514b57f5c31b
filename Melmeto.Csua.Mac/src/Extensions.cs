/*
 * Helpers for writing binary values onto a stream and for building database commands. Each numeric
 * Write turns the value into its BitConverter bytes and writes all of them, while CreateCommand
 * fills in a command's text, transaction and parameters.
 */
using System.IO;
using Melmeto.Csua.Mac.Outlook;

namespace Melmeto.Csua.Mac
{
    internal static class Extensions
    {
        /// <summary>
        /// BitConverter uses the machine's byte order, so on a little-endian machine the short 258
        /// is written as the two bytes 02 01.
        /// </summary>
        public static void Write(this Stream stream, short value)
        {
            stream.Write(System.BitConverter.GetBytes(value));
        }

        public static void Write(this Stream stream, ushort value)
        {
            stream.Write(System.BitConverter.GetBytes(value));
        }

        public static void Write(this Stream stream, int value)
        {
            stream.Write(System.BitConverter.GetBytes(value));
        }

        public static void Write(this Stream stream, Tag value)
        {
            // A Tag is written as its uint value, so it always takes four bytes.
            stream.Write((uint) value);
        }

        public static void Write(this Stream stream, uint value)
        {
            stream.Write(System.BitConverter.GetBytes(value));
        }

        public static void Write(this Stream stream, byte[] value)
        {
            stream.Write(value, 0, value.Length);
        }

        /// <summary>
        /// A command of the connection, in the transaction when one is given, its values passed as
        /// parameters.
        /// </summary>
        public static System.Data.Common.DbCommand CreateCommand(this System.Data.Common.DbConnection connection,
            System.Data.Common.DbTransaction transaction, string sql, params (string Name, object Value)[] parameters)
        {
            var command = connection.CreateCommand();
            // A null transaction leaves the command outside any transaction; the caller owns the
            // returned command and must dispose it.
            command.Transaction = transaction;
            command.CommandText = sql;

            foreach (var (name, value) in parameters)
            {
                var parameter = command.CreateParameter();
                parameter.ParameterName = name;
                parameter.Value = value;
                command.Parameters.Add(parameter);
            }

            return command;
        }
    }
}
