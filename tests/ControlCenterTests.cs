/*
 * Tests clsDBIF_ControlCenter against a local PostgreSQL server. Each test builds a Register,
 * which is a temp folder with a param.ini plus a fresh schema or database. It opens the class on
 * that folder, then changes rows through Register.Execute between calls, which shows that every
 * read goes to the database again. Register.Dispose drops the schema or database and deletes the
 * folder, so each test wraps it in using.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Npgsql;
using Xunit;

namespace X3000_ControlCenterData.Tests
{
    public class ControlCenterTests
    {
        /// <summary>
        /// The non-blank fataderzeitbeiwsnr '0' makes the day-change flag true, and fataart 2 with
        /// fatauhrz 930 are the values expected as Art and Uhrzeit.
        /// </summary>
        private const string FA = "INSERT INTO kafasql (fakey, faname, fataderzeitbeiwsnr, fataart, fatauhrz) VALUES ('FA', 'Gasthof Post', '0', 2, 930);";

        [Fact]
        public void OpensPostgresRegisterWithDefaultsAndReadsLizenzname()
        {
            using (var register = new Register(FA))
            using (var db = register.Open())
            {
                Assert.Equal("Gasthof Post", db.ReadLizenzname());
                // With no row left the name comes back as null, unlike the empty string read after
                // Dispose.
                register.Execute("DELETE FROM kafasql");
                Assert.Null(db.ReadLizenzname());
            }
        }

        [Fact]
        public void OpensPervasiveRegisterThroughPsqlConnection()
        {
            // DATENBANK=PSQL makes the class use PsqlConnection, which here reaches a separate
            // PostgreSQL database through Npgsql.
            using (var register = new Register(FA, pervasive: true))
            using (var db = register.Open())
            {
                Assert.Equal("Gasthof Post", db.ReadLizenzname());
            }
        }

        [Fact]
        public void ConstructorGivesItsMessageForMissingParamIniAndUnreachableServer()
        {
            var folder = Directory.CreateTempSubdirectory().FullName;
            // The folder has no param.ini yet, and Assert.Throws needs exactly System.Exception,
            // not a subclass.
            var missing = Assert.Throws<Exception>(() => new clsDBIF_ControlCenter(folder));
            Assert.StartsWith("Datei param.ini nicht vorhanden", missing.Message);

            // PORT=1 makes the connection fail, and the constructor replaces the driver's error
            // with its own fixed message.
            File.WriteAllText(Path.Combine(folder, "param.ini"), "[SQL]\r\nDATENBANK=POSTGRESQL\r\nSQLSERVER=localhost\r\nPORT=1\r\n");
            var unreachable = Assert.Throws<Exception>(() => new clsDBIF_ControlCenter(folder));
            Assert.Equal("Allgemeiner Fehler beim Herstellen der Verbindung mit der Datenbank", unreachable.Message);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ReadTageswechselIsActiveFlagIsTrueForAnyValueNotBlank()
        {
            using (var register = new Register(FA))
            using (var db = register.Open())
            {
                Assert.True(db.ReadTageswechselIsActiveFlag());
                // A blank value, not only NULL, turns the flag off.
                register.Execute("UPDATE kafasql SET fataderzeitbeiwsnr = ''");
                Assert.False(db.ReadTageswechselIsActiveFlag());
            }
        }

        [Fact]
        public void ReadTageswechselValuesGivesArtAndUhrzeitOrEmptyOnNull()
        {
            using (var register = new Register(FA))
            using (var db = register.Open())
            {
                Assert.Equal(new Dictionary<string, int> { { "Art", 2 }, { "Uhrzeit", 930 } }, db.ReadTageswechselValues());
                // A NULL time empties the whole dictionary instead of dropping only the Uhrzeit
                // entry.
                register.Execute("UPDATE kafasql SET fatauhrz = NULL");
                Assert.Empty(db.ReadTageswechselValues());
            }
        }

        [Fact]
        public void UpdateLizenznummerChangesEveryRow()
        {
            // The second row with key 'XY' shows that the update reaches rows other than 'FA'.
            using (var register = new Register(FA + "INSERT INTO kafasql (fakey) VALUES ('XY');"))
            using (var db = register.Open())
            {
                // The quote in AB'12 checks that the value is stored literally, and it is written
                // as 'AB''12' in the SQL check.
                Assert.True(db.UpdateLizenznummer("AB'12"));
                // count(*) is a PostgreSQL bigint, so ExecuteScalar returns a long and the
                // expected value must be 2L.
                Assert.Equal(2L, register.Execute("SELECT count(*) FROM kafasql WHERE falizenznr12 = 'AB''12' AND faablaufdatum = 999999"));
            }
        }

        [Fact]
        public void DisposeClosesTheConnection()
        {
            using (var register = new Register(FA))
            {
                var db = register.Open();
                db.Dispose();
                // After Dispose the read gives an empty string and does not throw.
                Assert.Equal(string.Empty, db.ReadLizenzname());
            }
        }

        /// <summary>
        /// Each case gives the rows to add, an optional file to create in the register folder with
        /// [SYSTEM] MOBILEKASSEV2=1, and the modules expected as WsNr:Type, with ! for RunAsAdmin.
        /// For example, faptransfer 21 gives Zimmer and AuftragserfassungPreis, but
        /// X3000Bondisplay.exe in the folder or in wkcsetup turns the second into Kundendisplay.
        /// </summary>
        [Theory]
        // a blocked workstation adds nothing
        [InlineData("INSERT INTO kafapsql (fapwsnr, fapwsart, fapgesperrt) VALUES (1, 5, 1)", null, "")]
        // type 0/1: Zimmer for each of its three conditions, else the day-end workstation, POS or Ga
        [InlineData("INSERT INTO kafapsql (fapwsnr, fapwsart, fapziaktualisieren) VALUES (1, 1, 1)", null, "001:Zimmer")]
        [InlineData("INSERT INTO kafasql (fakey, fatouchaktualtrans) VALUES ('FA', 1); INSERT INTO kafapsql (fapwsnr, fapwsart, faptouchaktual) VALUES (1, 0, 1)", null, "001:Zimmer")]
        [InlineData("INSERT INTO kafapsql (fapwsnr, fapwsart, faptouchaktual) VALUES (1, 0, 1)", null, "001:Ga")]
        [InlineData("INSERT INTO kafapsql (fapwsnr, fapwsart, faptransfer) VALUES (1, 1, 3)", null, "001:Zimmer")]
        [InlineData("INSERT INTO kafapsql (fapwsnr, fapwsart, faptransfer) VALUES (1, 1, 21)", null, "001:Zimmer 001:AuftragserfassungPreis")]
        [InlineData("INSERT INTO kafapsql (fapwsnr, fapwsart, faptransfer) VALUES (1, 1, 21)", "X3000Bondisplay.exe", "001:Zimmer 001:Kundendisplay")]
        [InlineData("INSERT INTO kafapsql (fapwsnr, fapwsart, faptransfer) VALUES (1, 1, 21)", "wkcsetup/X3000Bondisplay.exe", "001:Zimmer 001:Kundendisplay")]
        [InlineData("INSERT INTO kafasql (fakey, fataart, fatawsnr) VALUES ('FA', 2, 1); INSERT INTO kafapsql (fapwsnr, fapwsart) VALUES (1, 1)", null, "001:Zimmer")]
        [InlineData("INSERT INTO kafapsql (fapwsnr, fapwsart, fapdisplay) VALUES (1, 1, 4)", null, "001:KundendisplayUSB 001:POS")]
        // the other types, and one MobileInterface for any number of Gv and GvBo
        [InlineData("INSERT INTO kafapsql (fapwsnr, fapwsart, fapomart) VALUES (1, 2, 1), (2, 2, 0)", null, "001:GaomPos 002:Gaom")]
        [InlineData("INSERT INTO kafapsql (fapwsnr, fapwsart) VALUES (5, 5), (6, 6), (7, 7), (4, 4), (9, 9), (8, 8)", null, "005:Hg 006:Sd 007:Display 004:Gv 009:Gv 008:GvBo :MobileInterface")]
        // Interfaces run as admin
        [InlineData("INSERT INTO kafasql (fakey, faekarte) VALUES ('FA', 3)", null, ":Interfaces!")]
        [InlineData("INSERT INTO kafaccsql VALUES (2, 1, 1)", null, ":Interfaces!")]
        [InlineData("INSERT INTO kafaccsql VALUES (2, 1, 0)", null, "")]
        [InlineData("INSERT INTO kafapsql (fapwsnr, fapwsart, fapdisplay) VALUES (4, 4, 4)", null, "004:Gv :MobileInterface :Interfaces!")]
        [InlineData("INSERT INTO kafapsql (fapwsnr, fapwsart) VALUES (8, 8)", "param.ini", "008:GvBo :MobileInterface :Interfaces!")]
        [InlineData("INSERT INTO kafapsql (fapwsnr, fapwsart) VALUES (8, 8)", "param001.ini", "008:GvBo :MobileInterface :Interfaces!")]
        // Interfaces without admin, and the Fibu rule with and without kafaxsql rows
        [InlineData("INSERT INTO kafasql (fakey, fahotel) VALUES ('FA', 16)", null, ":Interfaces")]
        [InlineData("INSERT INTO kafasql (fakey, fafibu) VALUES ('FA', 11)", null, ":Interfaces")]
        [InlineData("INSERT INTO kafasql (fakey, fafibu) VALUES ('FA', 11); INSERT INTO kafaxsql VALUES (5)", null, "")]
        [InlineData("INSERT INTO kafaxsql VALUES (11)", null, ":Interfaces")]
        // a failing kafapsql query gives an empty list
        [InlineData("INSERT INTO kafasql (fakey, faekarte) VALUES ('FA', 3); DROP TABLE kafapsql", null, "")]
        public void ReadWorkstationsBuildsModulesByRule(string rows, string file, string expected)
        {
            using (var register = new Register(rows))
            using (var db = register.Open())
            {
                if (file != null)
                {
                    // The name may hold a subfolder such as wkcsetup, so the directory is created
                    // first.
                    var path = Path.Combine(register.Folder, file);
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    // Appending keeps the [SQL] section when the file is param.ini itself.
                    File.AppendAllText(path, "[SYSTEM]\r\nMOBILEKASSEV2=1\r\n");
                }
                // Missing workstation numbers show as an empty part before the colon, as in
                // ":Interfaces!".
                var modules = db.ReadWorkstations().Select(m => $"{m.WsNr}:{m.ModulTyp}{(m.RunAsAdmin ? "!" : "")}");
                Assert.Equal(expected, string.Join(" ", modules));
            }
        }

        // A register folder with a param.ini, and its own schema in x3000 (for Pervasive, its own
        // database) holding the tables of schema.sql and the given rows.
        private sealed class Register : IDisposable
        {
            /// <summary>
            /// The database name is appended to this prefix, which logs in as postgres/postgres.
            /// </summary>
            private const string Server = "Host=localhost;Username=postgres;Password=postgres;Database=";
            public readonly string Folder = Directory.CreateTempSubdirectory().FullName;
            /// <summary>
            /// The name is cc_ followed by 32 lower-case hex digits, so it is a valid unquoted
            /// identifier and unique for each register.
            /// </summary>
            private readonly string _name = "cc_" + Guid.NewGuid().ToString("N");
            private readonly bool _pervasive;

            public Register(string rows = "", bool pervasive = false)
            {
                // This must be set first, because ConnectionString, which Execute uses below,
                // reads it.
                _pervasive = pervasive;
                string sqlDatenbank;
                if (pervasive)
                {
                    // The Pervasive stand-in takes user and password from these variables.
                    Environment.SetEnvironmentVariable("PGUSER", Environment.GetEnvironmentVariable("PGUSER") ?? "postgres");
                    Environment.SetEnvironmentVariable("PGPASSWORD", Environment.GetEnvironmentVariable("PGPASSWORD") ?? "postgres");
                    Execute(Server + "x3000", $"CREATE DATABASE {_name}");
                    sqlDatenbank = _name;
                }
                else
                {
                    // The schema lives in x3000, and SQLDATENBANK becomes e.g. "Cc" + "_3f…" +
                    // ";Rest", which the class lower-cases and cuts at the ';' to get cc_3f….
                    Execute(Server + "x3000", $"CREATE SCHEMA {_name}");
                    // The schema is chosen from the lower-cased name before the first ';'.
                    sqlDatenbank = "Cc" + _name.Substring(2) + ";Rest";
                }
                // schema.sql is read from the working directory, and the rows run in the same
                // batch. Through ConnectionString, unqualified tables go into the new schema or
                // database.
                Execute(File.ReadAllText("schema.sql") + rows);
                // Without a PORT entry the connection uses the default port.
                File.WriteAllText(Path.Combine(Folder, "param.ini"), $"[SQL]\r\nDATENBANK={(pervasive ? "PSQL" : "POSTGRESQL")}\r\nSQLSERVER=localhost\r\nSQLDATENBANK={sqlDatenbank}\r\n");
            }

            /// <summary>
            /// Search Path sends unqualified table names to the register's own schema.
            /// </summary>
            private string ConnectionString => _pervasive ? Server + _name : Server + "x3000;Search Path=" + _name;

            /// <summary>
            /// Each call opens a new instance, which the caller must dispose.
            /// </summary>
            public clsDBIF_ControlCenter Open() => new clsDBIF_ControlCenter(Folder);

            public object Execute(string sql) => Execute(ConnectionString, sql);

            private static object Execute(string connectionString, string sql)
            {
                using (var connection = new NpgsqlConnection(connectionString))
                using (var command = new NpgsqlCommand(sql, connection))
                {
                    connection.Open();
                    return command.ExecuteScalar();
                }
            }

            public void Dispose()
            {
                // FORCE ends sessions still connected to the database, and CASCADE drops the
                // tables inside the schema.
                Execute(Server + "x3000", _pervasive ? $"DROP DATABASE {_name} WITH (FORCE)" : $"DROP SCHEMA {_name} CASCADE");
                Directory.Delete(Folder, true);
            }
        }
    }
}
