using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Data.Sqlite;

namespace Velnotra {
    /// <summary>Describes a table: its name and fields, in order.</summary>
    public abstract class RecordDescription {
        internal class Field {
            public string name;
            public FieldType type;
            public bool isTimestamp;
        }

        private readonly string tableName;
        internal readonly List<Field> fields = new List<Field>();

        protected RecordDescription(string tableName) {
            this.tableName = tableName;
        }

        internal string TableName {
            get { return tableName; }
        }

        /// <summary>The flags and the default are the table's, made by its schema; a record only needs the names.</summary>
        protected void AddField(string name, FieldType type, bool isPrimaryKey, bool isAutoIncrement, bool isRequired, string defaultValue = null) {
            fields.Add(new Field { name = name, type = type });
        }

        /// <summary>A text field that Record.Insert fills with the current time.</summary>
        protected void AddTimestampField(string name) {
            fields.Add(new Field { name = name, type = FieldType.TEXT, isTimestamp = true });
        }

        internal Field Find(string name) {
            Field field = fields.Find(f => f.name == name);
            Assertion.AssertNotNull(field, tableName + "." + name);
            return field;
        }
    }

    /// <summary>A field's value in a record.</summary>
    public class FieldValue {
        private readonly string value;

        internal FieldValue(string value) {
            this.value = value;
        }

        public string GetValueAsString() {
            return value;
        }
    }

    /// <summary>One row of a described table: values are set by field name, then inserted.</summary>
    public class Record {
        private readonly RecordDescription description;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Record(RecordDescription description) {
            this.description = description;
        }

        public static string GetCurrentTimestamp() {
            return DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        public void ClearAll() {
            values.Clear();
        }

        public void SetValue(string field, int value) {
            description.Find(field);
            values[field] = value;
        }

        public void SetValue(string field, string value) {
            description.Find(field);
            values[field] = value;
        }

        public FieldValue Get(string field) {
            object value;
            values.TryGetValue(description.Find(field).name, out value);
            return new FieldValue(value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        /// <summary>Takes the values of the reader's current row, matching its columns to fields by name.</summary>
        public void CopyFieldValues(QueryReader reader) {
            for (int i = 0; i < reader.FieldCount; ++i) {
                if (description.fields.Exists(f => f.name == reader.GetName(i))) {
                    values[reader.GetName(i)] = reader.GetString(i);
                }
            }
        }

        /// <summary>Inserts the set values (as parameters) and the timestamps; unset fields take the table's defaults.</summary>
        public void Insert(Connection conn) {
            List<string> names = new List<string>();
            foreach (RecordDescription.Field field in description.fields) {
                if (values.ContainsKey(field.name) || field.isTimestamp) {
                    names.Add(field.name);
                }
            }
            string sql = string.Format("INSERT INTO {0}({1}) VALUES(@{2})", description.TableName,
                string.Join(", ", names), string.Join(", @", names));
            using (SqliteCommand command = conn.CreateCommand(sql)) {
                foreach (string name in names) {
                    object value;
                    if (!values.TryGetValue(name, out value)) {
                        value = GetCurrentTimestamp();
                    }
                    command.Parameters.AddWithValue("@" + name, value ?? DBNull.Value);
                }
                command.ExecuteNonQuery();
            }
        }
    }
}
