/*
 * Writes an exported model into a fresh SQLite file: objects, their category, name and value
 * properties, and selection sets. Every text value in properties and objects is stored once in a
 * strings table and referred to by its integer id. Init must run first: it recreates the file,
 * builds the tables, indexes and views, and opens a transaction that the insert methods then run
 * inside. Text becomes an id either through a database lookup per call (InsertString) or through
 * an in-memory dictionary (InsertStringMemory) that InsertStringTable later writes out. Close
 * commits and compacts the file, and Dispose releases the connection.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Windows.Forms;
using Veldalin.Vdc.Utilities.Logging;

namespace Veldalin.Vdc.Navisworks.Exporter
{
    internal class PropertyInsert : IDisposable
    {
        /// <summary>
        /// 数据库连接类
        /// </summary>
        private SQLiteConnection _mDbconnection;

        /// <summary>
        /// Shared by ExecuteCommand and GetLastInsert; each assigns a new command here and disposes
        /// it inside its own using block.
        /// </summary>
        private SQLiteCommand _command;

        /// <summary>
        /// Text-to-id map filled by InsertStringMemory and written out by InsertStringTable; Init
        /// replaces it with an empty one.
        /// </summary>
        private Dictionary<string, long> _smap;

        /// <summary>
        /// Last id handed out by InsertStringMemory. It starts at 0, so the first distinct string
        /// gets id 1.
        /// </summary>
        private long _stringIndex;

        /// <summary>
        /// 初始化SQL连接,开启事务,创建表
        /// </summary>
        /// <param name="filename"></param>
        public void Init(string filename)
        {
            // An existing file is removed so each export starts from an empty database instead of
            // adding to old rows.
            if (File.Exists(filename))
            {
                File.Delete(filename);
            }
            _smap = new Dictionary<string, long>();
            SQLiteConnection.CreateFile(filename);
            try
            {
                // With journal mode Off, SQLite keeps no rollback journal for this connection.
                _mDbconnection = new SQLiteConnection("Data Source=" + filename + "; version=3; journal mode=Off; ");
                _mDbconnection.Open();

                var setVersionTable =
                    "PRAGMA user_version = '1';";
                ExecuteCommand(setVersionTable);

                // properties stores only integers; the views join category, name and value to
                // strings.id.
                var createStringTable =
                    "create table if not exists properties(object INT, category INT, name INT, value INT);";
                var createStringObjectIndex =
                    "create index if not exists propobject ON properties(object);";
                ExecuteCommand(createStringTable);
                ExecuteCommand(createStringObjectIndex);

                createStringTable =
                    "create table if not exists objects(id INT PRIMARY KEY, name INT) WITHOUT ROWID;";
                createStringObjectIndex =
                    "create index if not exists objectid on objects(id);";
                var createStringNameIndex =
                    "create index if not exists objectname on objects(name);";
                ExecuteCommand(createStringTable);
                ExecuteCommand(createStringObjectIndex);
                ExecuteCommand(createStringNameIndex);

                createStringTable =
                    "create table if not exists strings(id INTEGER PRIMARY KEY ASC, string TEXT NOT NULL UNIQUE);";
                createStringObjectIndex =
                    "create unique index if not exists stringindex on strings(string ASC);";
                ExecuteCommand(createStringTable);
                ExecuteCommand(createStringObjectIndex);

                createStringTable =
                    "create table if not exists selectionsets(name TEXT, category_id INT, guid TEXT UNIQUE);";
                createStringObjectIndex =
                    "create index if not exists iguid on selectionsets(guid);";
                ExecuteCommand(createStringTable);
                ExecuteCommand(createStringObjectIndex);

                createStringTable =
                    "create table if not exists objectselections(selectionset_id INT, object_id INT, object_idx INT);";
                createStringObjectIndex =
                    "create index if not exists selectionobj on objectselections(selectionset_id, object_id);";
                ExecuteCommand(createStringTable);
                ExecuteCommand(createStringObjectIndex);

                // The views are created only if every table step above succeeded. An exception at
                // any step is logged and skips the remaining steps.
                CreateView();
            }
            catch (Exception e)
            {
                LogHelper.Log.Error("Error initializing SQLite:", e);
            }
            // Opens the transaction that all later inserts share. It stays open until Close or
            // ReSetSql sends end.
            new SQLiteCommand("begin", _mDbconnection).ExecuteNonQuery();
        }

        /// <summary>
        /// 创建视图
        /// </summary>
        public void CreateView()
        {
            //vw_object_name
            var createObjectNameView =
                @"CREATE VIEW IF NOT EXISTS vw_object_name
                            AS
                            SELECT
                                s.string AS objectname,
                                o.id AS id
                            FROM
                                strings s,
                                objects o
                            WHERE o.name = s.id";
            ExecuteCommand(createObjectNameView);

            //vw_object_properties
            var createObjectPropertiesView =
                @"CREATE VIEW IF NOT EXISTS vw_object_properties
                        AS
                        SELECT
                            p.object AS id,
                            c.string AS category,
                            n.string AS name,
                            v.string AS value
                        FROM
                            properties p,
                            strings c,
                            strings n,
                            strings v
                        WHERE
                            p.category = c.id AND p.name = n.id AND p.value = v.id";
            // This is an inner join, so a property row is left out if its category, name or value
            // id has no matching strings row.
            ExecuteCommand(createObjectPropertiesView);

            // filter holds the object's category that ranks highest in the CASE list; the scalar
            // subquery takes its first row after sorting, and unlisted categories rank 7. For an
            // object with properties under 'Item' and 'Element', every row of that object gets
            // filter 'Element', because rank 1 beats rank 7.
            var createElementDetailView =
                @"CREATE VIEW IF NOT EXISTS vw_element_detail
                        AS
                        SELECT
                            p.id as id,
                            p.name as name,
                            p.value as value,
                            p.category as category,
                            (SELECT c.category
                                FROM  vw_object_properties c
                                WHERE p.id = c.id
                                ORDER BY
                                (CASE
                                    WHEN c.category = 'CADmep+' THEN 0
                                    WHEN c.category = 'Element' THEN 1
                                    WHEN c.category = 'Civil3D' THEN 2
                                    WHEN c.category = 'Tekla Assembly' THEN 3
                                    WHEN c.category = '_HydraCAD HydraPipe' THEN 4
                                    WHEN c.category = '_HydraCAD hydraFitting' THEN 5
                                    WHEN c.category = '_HydraCAD hydraHead' THEN 6
                                    ELSE 7
                                END)
                            ) AS filter
                        FROM vw_object_properties p
                        ORDER BY name ASC";
            ExecuteCommand(createElementDetailView);
        }
        /// <summary>
        /// 插入对象名字
        /// </summary>
        /// <param name="i"></param>
        /// <param name="name"></param>
        public void InsertObject(long i, long name)
        {
            // The values are stored as given. A failed insert, such as a duplicate id rejected by
            // the primary key, is logged and the row is skipped.
            try
            {
                using (var cmd = _mDbconnection.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = "insert into objects(id, name) values(?,?);";
                    var param = new SQLiteParameter { Value = i };
                    cmd.Parameters.Add(param);
                    param = new SQLiteParameter { Value = name };
                    cmd.Parameters.Add(param);
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                LogHelper.Log.Error($"Object insert error ({name}):", e);
            }
        }

        /// <summary>
        /// 插入属性
        /// </summary>
        /// <param name="o"></param>
        /// <param name="category"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public void InsertProperty(long o, long category, long name, long value)
        {
            try
            {
                using (var cmd = _mDbconnection.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    // Parameters are positional, so the order of the Add calls must match the
                    // column list.
                    cmd.CommandText = "insert into properties(object, category, name, value) values(?,?,?,?);";
                    var param = new SQLiteParameter { Value = o };
                    cmd.Parameters.Add(param);
                    param = new SQLiteParameter { Value = category };
                    cmd.Parameters.Add(param);
                    param = new SQLiteParameter { Value = name };
                    cmd.Parameters.Add(param);
                    param = new SQLiteParameter { Value = value };
                    cmd.Parameters.Add(param);

                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                LogHelper.Log.Error($"Property insert error ({name}, {value}):", e);
            }
        }
        public int InsertSelectionSet(string name, int category, string guid)
        {
            var rex = 0;
            try
            {
                using (var cmd = _mDbconnection.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = "insert into selectionsets(name, category_id, guid) values(?,?,?);";
                    var param = new SQLiteParameter { Value = name };
                    cmd.Parameters.Add(param);
                    param = new SQLiteParameter { Value = category };
                    cmd.Parameters.Add(param);
                    param = new SQLiteParameter { Value = guid };
                    cmd.Parameters.Add(param);

                    cmd.ExecuteNonQuery();
                }
                // Read right after the insert on the same connection, so this is the new
                // selectionsets rowid. The result stays 0 if the insert or this read throws.
                rex = (int) GetLastInsert();
            }
            catch (Exception e)
            {
                LogHelper.Log.Error($"Selection set insert error ({name}, {category}):", e);
            }
            return rex;
        }
        public void InsertObjectSelection(int selectionsetId, int objectId, int objectIdx)
        {
            try
            {
                using (var cmd = _mDbconnection.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = "insert into objectselections(selectionset_id, object_id, object_idx) values(?,?,?);";
                    var param = new SQLiteParameter { Value = selectionsetId };
                    cmd.Parameters.Add(param);
                    param = new SQLiteParameter { Value = objectId };
                    cmd.Parameters.Add(param);
                    param = new SQLiteParameter { Value = objectIdx };
                    cmd.Parameters.Add(param);
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                LogHelper.Log.Error("Selection object insert error:", e);
            }
        }

        /// <summary>
        /// 执行一条SQL语句!!!必须Close或Dispose
        /// </summary>
        /// <param name="sql"></param>
        private void ExecuteCommand(string sql)
        {
            // Runs the schema statements for Init and CreateView. It catches nothing, so a failure
            // reaches Init's handler.
            using (_command = new SQLiteCommand(sql, _mDbconnection))
            {
                _command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 查询语句查找StringID(返回-1即没有)
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private long ExecuteReaderOneGetId(string s)
        {
            using (var cmd = _mDbconnection.CreateCommand())
            {
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.CommandText = "select id from strings where string is ? limit 1;";
                var param = new SQLiteParameter { Value = s };
                cmd.Parameters.Add(param);
                // The reader is disposed at the end of its own using block, before the command.
                using (var ce = cmd.ExecuteReader())
                {
                    // When a string is found, its id is returned. When no row matches, the result
                    // is -1, which InsertString treats as "not stored yet".
                    if (ce.HasRows)
                    {
                        ce.Read();
                        return (long)ce["id"];
                    }
                    return -1;
                }
            }
        }

        /// <summary>
        /// 由LastId主键返回最近插入的数据在strings表中的位置
        /// </summary>
        private long GetLastInsert()
        {
            // last_insert_rowid is kept per connection, so it reports the latest insert made by
            // any method on _mDbconnection. Callers read it immediately after their own insert.
            var input = "select last_insert_rowid();";
            using (_command = new SQLiteCommand(input, _mDbconnection))
            {
                return (long)_command.ExecuteScalar();
            }
        }

        /// <summary>
        /// 插入字符串,并用一个long索引代替,返回这个索引(如果有,直接返回,没有则插入并且返回)
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public long InsertString(string s)
        {
            long tresult = 0;
            try
            {
                // Each call costs one lookup and, for new text, one insert plus one id read. If
                // the lookup throws, the result is 0; if the insert throws after a miss, the
                // result stays -1.
                tresult = ExecuteReaderOneGetId(s);
                if (tresult == -1)
                {
                    using (var cmd = _mDbconnection.CreateCommand())
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.CommandText = "insert into strings(string) values(?);";
                        var param = new SQLiteParameter { Value = s };
                        cmd.Parameters.Add(param);
                        cmd.ExecuteNonQuery();
                    }

                    tresult = GetLastInsert();
                }
            }
            catch (Exception e)
            {
                LogHelper.Log.Error("String insert (" + s + "):", e);
            }
            return tresult;
        }

        //加入内存数据写入功能防巨型模型入表过慢
        public long InsertStringMemory(string s)
        {
            long tresult;
            // Repeated text returns its existing id without touching the database; for "a", "b",
            // "a" the results are 1, 2, 1.
            if (_smap.TryGetValue(s, out tresult)) return tresult;
            _stringIndex += 1;
            _smap.Add(s, _stringIndex);
            return _stringIndex;
        }

        //加入内存数据写入功能防巨型模型入表过慢
        public void InsertStringTable()
        {
            try
            {
                // Each dictionary entry is written with its explicit id, so rows built from
                // InsertStringMemory ids resolve in the views. The first failing insert shows its
                // message in a message box and ends the loop, leaving the remaining entries
                // unwritten.
                foreach (KeyValuePair<string, long> kvp in _smap)
                {
                    using (var cmd = _mDbconnection.CreateCommand())
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.CommandText = "insert into strings(id,string) values(? , ?);";
                        var param = new SQLiteParameter { Value = kvp.Value };
                        cmd.Parameters.Add(param);
                        param = new SQLiteParameter { Value = kvp.Key };
                        cmd.Parameters.Add(param);
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception se)
            {
                MessageBox.Show(se.Message);
            }
        }

        /// <summary>
        /// 脱离try try之后使用
        /// </summary>
        public void Close()
        {
            // end commits the transaction opened by Init. It must come before vacuum, which SQLite
            // does not run inside a transaction.
            var cmd = new SQLiteCommand("end", _mDbconnection);
            cmd.ExecuteNonQuery();

            using (var cmvc = _mDbconnection.CreateCommand())
            {
                cmvc.CommandText = "vacuum;";
                cmvc.ExecuteNonQuery();
            }

            cmd.Dispose();
            _mDbconnection.Close();
            // Clearing the pools and then forcing a collection and waiting for finalizers lets
            // SQLite objects still tied to the file finish up before Close returns.
            SQLiteConnection.ClearAllPools();
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        //升级用,修正表后关闭相应重加载但不使用using
        public void ReSetSql()
        {
            using (var cmvc = _mDbconnection.CreateCommand())
            {
                // Commits like Close but skips vacuum and the disposal of the end command.
                cmvc.CommandText = "end;";
                cmvc.ExecuteNonQuery();
            }
            _mDbconnection.Close();
            SQLiteConnection.ClearAllPools();
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// using or dispose
        /// </summary>
        public void Dispose()
        {
            // The field is set to null after disposal, so a second call does nothing.
            if (_mDbconnection != null)
            {
                _mDbconnection.Dispose();
                _mDbconnection = null;
            }
        }
    }
}
