/*
 * Opens a database connection chosen by the SQL section of the param.ini file in a given register
 * directory, then reads settings tables through it. The constructor opens the connection and keeps
 * it in _db; all other methods share it until Dispose closes it. ReadWorkstations loads general,
 * accounting, workstation and card-terminal settings into small private classes, then turns them
 * into the list of modules to run. Read methods catch database errors, log them and return an
 * empty or false result instead of throwing, so callers can't tell a failed read from an empty
 * one.
 */
using Pervasive.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using X3000_ControlCenterCommon;
using X3000_ControlCenterFunction;
using Npgsql;
using System.Linq;

namespace X3000_ControlCenterData
{
    public class clsDBIF_ControlCenter : IDisposable
    {
        /// <summary>
        /// Shared by every instance; the catch blocks write the full exception here before
        /// returning a fallback or a generic message.
        /// </summary>
        private static NLog.Logger logger = NLog.LogManager.GetLogger("ControlCenterLogger");

        /// <summary>
        /// Kept after construction because ReadWorkstations looks again in this directory for
        /// param.ini, param???.ini files and the display executable.
        /// </summary>
        private readonly string _kassenverzeichnis;
        /// <summary>
        /// Opened once in the constructor and used by every query method; it stays null only if the
        /// constructor threw.
        /// </summary>
        private IDbConnection _db;

        /// <summary>
        /// Reads the connection settings from param.ini and leaves an open connection in _db. A
        /// failure throws a generic exception, so no half-built instance is returned.
        /// </summary>
        public clsDBIF_ControlCenter(string kassenverzeichnis)
        {
            _kassenverzeichnis = kassenverzeichnis;
            var paramIniPath = Path.Combine(kassenverzeichnis, "param.ini");
            // Checked before the try block, so a missing file raises this path-specific message
            // rather than the generic connection error below.
            if (!File.Exists(paramIniPath))
            {
                throw new Exception("Datei param.ini nicht vorhanden | Pfad: " + paramIniPath);
            }
            try
            {
                var paramIni = new IniFile(paramIniPath);
                var sqlDatabase = paramIni.ReadValue("SQL", "DATENBANK");
                var sqlServer = paramIni.ReadValue("SQL", "SQLSERVER");
                // Only the text before the first ';' is used, so "kasse;extra" gives "kasse". This
                // is the schema on PostgreSQL and the database name on the other path.
                var sqlDb = paramIni.ReadValue("SQL", "SQLDATENBANK").Split(';')[0];

                // Any other DATENBANK value takes the Pervasive branch below.
                if (sqlDatabase == "POSTGRESQL")
                {
                    // Postgres
                    var port = paramIni.ReadValue("SQL", "PORT");
                    // Empty PORT, SUPERUSER and SUPERUSERPASSWORD entries each fall back to a
                    // built-in default.
                    if (string.IsNullOrEmpty(port))
                    {
                        port = "5432";
                    }

                    var superUser = paramIni.ReadValue("SQL", "SUPERUSER");
                    if (string.IsNullOrEmpty(superUser))
                    {
                        superUser = "postgres";
                    }

                    var superUserPassword = paramIni.ReadValue("SQL", "SUPERUSERPASSWORD");
                    if (string.IsNullOrEmpty(superUserPassword))
                    {
                        superUserPassword = "postgres";
                    }

                    // The database name is fixed in the string, and SQLDATENBANK picks the schema
                    // instead. Pooling is off, so Dispose closes the physical connection rather
                    // than returning it to a pool.
                    var cs = $"Host={sqlServer};Port={port};Username={superUser};Password={superUserPassword};Database=x3000;Pooling=false;Include Error Detail=true";

                    _db = new NpgsqlConnection(cs);
                    _db.Open();

                    using (var command = _db.CreateCommand())
                    {
                        // Lowercased, so "Kasse" becomes "kasse". The later queries use
                        // unqualified table names such as kafasql, which PostgreSQL resolves
                        // through this search path; without it they would look only in the default
                        // schema.
                        command.CommandText = $"SET search_path TO {sqlDb.ToLower()}";
                        command.ExecuteNonQuery();
                    }
                }
                else
                {
                    // Server and database both come straight from param.ini, with no port or
                    // credentials in the string.
                    var cs = $"Server Name={sqlServer}; Database Name={sqlDb};";
                    var pActian = new PsqlConnection(cs);
                    pActian.Open();
                    // The first connection is kept only when the server version string starts with
                    // "11". Otherwise it is closed and a new connection is opened with the same
                    // string.
                    if (pActian.ServerVersion.StartsWith("11"))
                    {
                        _db = pActian;
                    }
                    else
                    {
                        pActian.Close();
                        _db = new PsqlConnection(cs);
                        _db.Open();
                    }
                }
            }
            catch (Exception ex)
            {
                // A connection opened before the failure is closed, as Dispose can't run.
                _db?.Close();
                // The original exception goes only to the log; the caller sees a fixed message
                // without the cause.
                logger.Error(ex);
                throw new Exception("Allgemeiner Fehler beim Herstellen der Verbindung mit der Datenbank");
            }
        }

        /// <summary>
        /// Closes the shared connection. Every query method depends on it, so none of them works
        /// after this call.
        /// </summary>
        public void Dispose()
        {
            if (_db != null)
            {
                _db.Close();
            }
        }

        /// <summary>
        /// Returns the trimmed name from the row with fakey 'FA'. With no such row ExecuteScalar
        /// gives null, so the result is null. A DB NULL turns into an empty string, and so does a
        /// query error after it is logged.
        /// </summary>
        public string ReadLizenzname()
        {
            try
            {
                using (var command = _db.CreateCommand())
                {
                    command.CommandText = @"
                        SELECT RTRIM(faname) 
                        FROM kafasql 
                        WHERE fakey = 'FA'";
                    return command.ExecuteScalar()?.ToString();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "DB-Fehler beim Lesen | Funktion: ReadLizenzname");
            }
            return string.Empty;
        }

        /// <summary>
        /// True when fataderzeitbeiwsnr in the 'FA' row holds any non-blank text. RTRIM turns an
        /// all-space value into an empty string, and a NULL or a missing row also gives false. A
        /// query error is logged and returns false.
        /// </summary>
        public bool ReadTageswechselIsActiveFlag()
        {
            try
            {
                using (var command = _db.CreateCommand())
                {
                    command.CommandText = @"
                        SELECT RTRIM(fataderzeitbeiwsnr) 
                        FROM kafasql 
                        WHERE fakey = 'FA'";
                    var derzeitBeiWsNr = command.ExecuteScalar()?.ToString();
                    return !string.IsNullOrEmpty(derzeitBeiWsNr);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Fehler | Funktion: ReadTageswechselIsActiveFlag");
            }
            return false;
        }

        /// <summary>
        /// Builds the module list in three phases. It reads four settings sources, maps each
        /// workstation row to one or more modules, then adds global interface modules. An error
        /// while reading kafasql or kafapsql returns an empty list. Errors in the accounting and
        /// card-terminal queries are swallowed, and those lists stay empty.
        /// </summary>
        public List<ModulModel> ReadWorkstations()
        {
            var einstellungenAllgemein = new EinstellungenAllgemein();
            var einstellungenFibu = new List<EinstellungenFibu>();
            var einstellungenArbeitsplatz = new List<EinstellungenArbeitsplatz>();
            var ccTerminals = new List<CCTerminal>();

            try
            {
                #region einstellungen allgemein
                using (var command = _db.CreateCommand())
                {
                    command.CommandText = @"
                        SELECT * 
                        FROM kafasql 
                        WHERE fakey = 'FA'";
                    // Only the first matching row is used. With no row, every setting keeps its
                    // default: 0, false, null or DateTime.MinValue.
                    using (var reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            // Each column has its own empty catch, so a missing column (GetOrdinal
                            // throws), a NULL or a type mismatch leaves only that property at its
                            // default and the rest still load.
                            try { einstellungenAllgemein.Hotel = reader.GetInt32(reader.GetOrdinal("fahotel")); } catch { }
                            try { einstellungenAllgemein.Wawi = reader.GetInt32(reader.GetOrdinal("fawawi")); } catch { }
                            try { einstellungenAllgemein.Fibu = reader.GetInt32(reader.GetOrdinal("fafibu")); } catch { }
                            try { einstellungenAllgemein.Reservierung = reader.GetInt32(reader.GetOrdinal("fatires")); } catch { }
                            try { einstellungenAllgemein.ArtikelImport = reader.GetInt32(reader.GetOrdinal("fapckimportar")); } catch { }
                            try { einstellungenAllgemein.EKarte = reader.GetInt32(reader.GetOrdinal("faekarte")); } catch { }
                            try { einstellungenAllgemein.KarteiImport = reader.GetInt32(reader.GetOrdinal("faimportga")); } catch { }
                            try { einstellungenAllgemein.Bonus = reader.GetInt32(reader.GetOrdinal("famarketing")); } catch { }
                            try { einstellungenAllgemein.WebReports = Convert.ToBoolean(reader.GetValue(reader.GetOrdinal("famobilereports"))); } catch { }
                            try { einstellungenAllgemein.Touchbelegung = Convert.ToBoolean(reader.GetValue(reader.GetOrdinal("fatouchaktualtrans"))); } catch { }
                            try { einstellungenAllgemein.Tagesabschluss = reader.GetInt32(reader.GetOrdinal("fataart")); } catch { }
                            // The integer is padded to four digits and read as a time, so 730
                            // gives "0730", which is 07:30 on today's date. A value such as 2400
                            // or 75 fails to parse and the property stays at its default.
                            try { einstellungenAllgemein.TagesabschlussUhrzeit = DateTime.ParseExact(reader.GetInt32(reader.GetOrdinal("fatauhrz")).ToString("D4"), "HHmm", null); } catch { }
                            try { einstellungenAllgemein.TagesabschlussWSNR = reader.GetInt32(reader.GetOrdinal("fatawsnr")); } catch { }
                            try { einstellungenAllgemein.Lizenzname = reader.GetString(reader.GetOrdinal("faname")).Trim(); } catch { }
                        }
                    }
                }
                #endregion

                #region einstellungen fibu (pcFibuOOWirdAktiviertUeberTabDKasse_act_Click - just when IsActive)
                // Own try/catch: if this query fails, einstellungenFibu stays empty, and the
                // Interfaces check below then falls back to the general Fibu setting.
                try
                {
                    using (var command = _db.CreateCommand())
                    {
                        command.CommandText = @"
                            SELECT * 
                            FROM kafaxsql 
                            WHERE faxfibu > 0";
                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                var einstellung = new EinstellungenFibu();
                                // If the column can't be read, Art stays 0 but the entry is still
                                // added, so the list is non-empty and the general Fibu fallback
                                // below no longer applies.
                                try { einstellung.Art = reader.GetInt32(reader.GetOrdinal("faxfibu")); } catch { }

                                einstellungenFibu.Add(einstellung);
                            }
                        }

                    }
                }
                catch 
                {
                    
                }
                #endregion

                #region einstellungen arbeitsplatz
                // Not wrapped separately, so a failure here reaches the outer catch and the whole
                // method returns an empty list.
                using (var command = _db.CreateCommand())
                {
                    command.CommandText = @"
                        SELECT * 
                        FROM kafapsql";
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var einstellung = new EinstellungenArbeitsplatz();
                            try { einstellung.Nr = reader.GetInt32(reader.GetOrdinal("fapwsnr")); } catch { }
                            try { einstellung.Bezeichnung = reader.GetString(reader.GetOrdinal("fapbez")).Trim(); } catch { }
                            try { einstellung.Art = reader.GetInt32(reader.GetOrdinal("fapwsart")); } catch { }
                            try { einstellung.OMArt = reader.GetInt32(reader.GetOrdinal("fapomart")); } catch { }
                            // Convert.ToBoolean on the raw value gives true for any non-zero
                            // number. A NULL throws, which is caught, and the flag stays false.
                            try { einstellung.ZimmerAktualisieren = Convert.ToBoolean(reader.GetValue(reader.GetOrdinal("fapziaktualisieren"))); } catch { }
                            try { einstellung.TouchbelegungAktualisieren = Convert.ToBoolean(reader.GetValue(reader.GetOrdinal("faptouchaktual"))); } catch { }
                            try { einstellung.Transfer = reader.GetInt32(reader.GetOrdinal("faptransfer")); } catch { }
                            try { einstellung.Kundendisplay = reader.GetInt32(reader.GetOrdinal("fapdisplay")); } catch { }
                            try { einstellung.IsGesperrt = Convert.ToBoolean(reader.GetValue(reader.GetOrdinal("fapgesperrt"))); } catch { }

                            einstellungenArbeitsplatz.Add(einstellung);
                        }
                    }
                }
                #endregion

                #region cc terminals

                try
                {
                    // Own try/catch like the accounting block: a failed query leaves ccTerminals
                    // empty, so the terminal clause of the Interfaces check can't match.
                    using (var command = _db.CreateCommand())
                    {
                        command.CommandText = @"
                        SELECT * 
                        FROM kafaccsql";
                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                var terminal = new CCTerminal();

                                try { terminal.Art = reader.GetInt32(reader.GetOrdinal("facc_typ")); } catch { }
                                try { terminal.PepperVersion = reader.GetInt32(reader.GetOrdinal("facc_pepper_version")); } catch { }
                                // Stored as a flag: any value above zero counts as concurrent.
                                try { terminal.PepperConcurrent = reader.GetInt32(reader.GetOrdinal("facc_pepper_concurr")) > 0; } catch { }

                                ccTerminals.Add(terminal);
                            }
                        }
                    }
                }
                catch { }
                #endregion
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Fehler | Funktion: ReadWorkstations");
                return new List<ModulModel>();
            }

            var processList = new List<ModulModel>();
            #region create process list - workstations
            // Rows are processed in reader order, and the modules are appended in that order. One
            // row can yield zero, one or two modules.
            foreach (var ws in einstellungenArbeitsplatz)
            {
                // Locked workstations produce no module and are not considered by the global
                // checks that work from processList.
                if(ws.IsGesperrt) continue;

                // zimmer: 0,1
                // -----------
                // arb.aktualisieren = true
                // tagesabschluss = 2 AND nr = adnr (tawsnr) 
                // touch activated & arb.aktualisieren = true 
                // transfer

                // gaom: 2
                // --------
                // gaomart = pos -> 15 else 2

                switch (ws.Art)
                {
                    // Types 0 and 1 share one path. Any of the three update conditions makes the
                    // workstation a Zimmer module. Only when none holds does it become a day-end
                    // Zimmer, POS or Ga module.
                    case 0:
                    case 1:
                        // The touch condition needs both the global Touchbelegung flag and the
                        // workstation's own flag, so a workstation flag alone does not count.
                        if (ws.ZimmerAktualisieren ||
                            (einstellungenAllgemein.Touchbelegung && ws.TouchbelegungAktualisieren) ||
                            ws.Transfer != 0)
                        {
                            // WsNr is padded to three digits, so Nr 7 becomes "007". The
                            // Interfaces check below turns it back into 7 with Convert.ToInt32.
                            processList.Add(new ModulModel
                            {
                                WsNr = ws.Nr.ToString("D3"),
                                ModulName = ws.Bezeichnung,
                                ModulTyp = ModulModel.Type.Zimmer
                            });
                            // With Transfer 21 a second module is added for the same workstation.
                            // Which type it gets depends on whether X3000Bondisplay.exe is found
                            // in the register directory or in its wkcsetup subfolder.
                            if (ws.Transfer == 21)
                            {
                                if ((File.Exists(Path.Combine(_kassenverzeichnis, "X3000Bondisplay.exe"))) ||
                                    (File.Exists(Path.Combine(_kassenverzeichnis, "wkcsetup", "X3000Bondisplay.exe"))))
                                {
                                    processList.Add(new ModulModel
                                    {
                                        WsNr = ws.Nr.ToString("D3"),
                                        ModulName = ws.Bezeichnung,
                                        ModulTyp = ModulModel.Type.Kundendisplay
                                    });
                                }
                                else
                                {
                                    processList.Add(new ModulModel
                                    {
                                        WsNr = ws.Nr.ToString("D3"),
                                        ModulName = ws.Bezeichnung,
                                        ModulTyp = ModulModel.Type.AuftragserfassungPreis
                                    });
                                }
                            }
                        }
                        else
                        {
                            // The day-end workstation becomes a Zimmer module, and continue skips
                            // the POS/Ga choice. Leaving the switch through continue instead of
                            // break changes nothing, because the switch is the last statement in
                            // the loop.
                            if (einstellungenAllgemein.Tagesabschluss == 2 && 
                                einstellungenAllgemein.TagesabschlussWSNR == ws.Nr)
                            {
                                processList.Add(new ModulModel
                                {
                                    WsNr = ws.Nr.ToString("D3"),
                                    ModulName = ws.Bezeichnung,
                                    ModulTyp = ModulModel.Type.Zimmer
                                });
                                continue;
                            }
                            if (ws.Art == 1)
                            {
                                // For a POS workstation with Kundendisplay 4, a separate USB
                                // display module is added ahead of the POS module and carries the
                                // same WsNr.
                                if (ws.Kundendisplay == 4)
                                {
                                    processList.Add(new ModulModel
                                    {
                                        WsNr = ws.Nr.ToString("D3"),
                                        ModulName = "Kundendisplay (" + ws.Bezeichnung + ")",
                                        ModulTyp = ModulModel.Type.KundendisplayUSB
                                    });
                                }
                                processList.Add(new ModulModel
                                {
                                    WsNr = ws.Nr.ToString("D3"),
                                    ModulName = ws.Bezeichnung,
                                    ModulTyp = ModulModel.Type.POS
                                });
                            }
                            else
                            {
                                processList.Add(new ModulModel
                                {
                                    WsNr = ws.Nr.ToString("D3"),
                                    ModulName = ws.Bezeichnung,
                                    ModulTyp = ModulModel.Type.Ga
                                });
                            }
                        }
                   
                        break;

                    case 2:
                        // OMArt 1 gives GaomPos; every other value, including the default 0 from
                        // an unreadable column, gives Gaom.
                        processList.Add(new ModulModel
                        {
                            WsNr = ws.Nr.ToString("D3"),
                            ModulName = ws.Bezeichnung,
                            ModulTyp = ws.OMArt == 1 ? ModulModel.Type.GaomPos : ModulModel.Type.Gaom
                        });
                        break;

                    case 5:
                        processList.Add(new ModulModel
                        {
                            WsNr = ws.Nr.ToString("D3"),
                            ModulName = ws.Bezeichnung,
                            ModulTyp = ModulModel.Type.Hg
                        });
                        break;

                    case 6:
                        processList.Add(new ModulModel
                        {
                            WsNr = ws.Nr.ToString("D3"),
                            ModulName = ws.Bezeichnung,
                            ModulTyp = ModulModel.Type.Sd
                        });
                        break;

                    case 7:
                        processList.Add(new ModulModel
                        {
                            WsNr = ws.Nr.ToString("D3"),
                            ModulName = ws.Bezeichnung,
                            ModulTyp = ModulModel.Type.Display
                        });
                        break;

                    // Types 4 and 9 map to the same Gv module. An Art value not listed in this
                    // switch, such as 3, adds nothing.
                    case 4: // MDE
                    case 9:
                        processList.Add(new ModulModel
                        {
                            WsNr = ws.Nr.ToString("D3"),
                            ModulName = ws.Bezeichnung,
                            ModulTyp = ModulModel.Type.Gv
                        });
                        break;

                    case 8: // MDE-Bonkoerper
                        processList.Add(new ModulModel
                        {
                            WsNr = ws.Nr.ToString("D3"),
                            ModulName = ws.Bezeichnung,
                            ModulTyp = ModulModel.Type.GvBo
                        });
                        break;
                }
            }

            // At most one MobileInterface entry is added, whatever the number of Gv/GvBo
            // workstations. It has no WsNr.
            if (processList.Any(x=> x.ModulTyp == ModulModel.Type.Gv || x.ModulTyp == ModulModel.Type.GvBo))
            {
                processList.Add(new ModulModel
                {
                    ModulName = "Mobile-Interfaces",
                    ModulTyp = ModulModel.Type.MobileInterface
                });
            }

            // The flag is true if param.ini has MOBILEKASSEV2 set to "1"; otherwise the loop below
            // checks the other param files. Only the exact text "1" counts.
            var mobileKasseV2 = new IniFile(Path.Combine(_kassenverzeichnis, "param.ini")).ReadValue("SYSTEM", "MOBILEKASSEV2") == "1";

            // Stops at the first file with the flag set; it only decides whether any file has it,
            // so the order doesn't matter.
            foreach (var paramFile in Directory.GetFiles(_kassenverzeichnis, "param???.ini"))
            {
                var paramIni = new IniFile(paramFile);
                if (paramIni.ReadValue("SYSTEM", "MOBILEKASSEV2") == "1")
                {
                    mobileKasseV2 = true;
                    break;
                }
            }
            #endregion

            #region create process list - global
            // A-Post Boot
            // IN-Starter
            if (einstellungenAllgemein.EKarte == 3 ||
                einstellungenAllgemein.EKarte == 4 ||
                ccTerminals.Any(x=> x.Art == 2 && x.PepperVersion == 1 && x.PepperConcurrent) ||
                processList.Any(x=> (x.ModulTyp == ModulModel.Type.Gv || x.ModulTyp == ModulModel.Type.GvBo) && (einstellungenArbeitsplatz.FirstOrDefault(arbeitsplatz => arbeitsplatz.Nr == Convert.ToInt32(x.WsNr)).Kundendisplay == 4 || mobileKasseV2)))
            {
                // The first group of conditions adds Interfaces with RunAsAdmin set. The else-if
                // adds it without that flag. So at most one Interfaces entry is added, and the
                // admin variant takes precedence when both groups would match.
                processList.Add(new ModulModel
                {
                    ModulName = "Interfaces",
                    ModulTyp = ModulModel.Type.Interfaces,
                    RunAsAdmin = true
                });
            }
            // Reservierungsexport
            // Warenwirtschaftsexport
            // Direktanbindung
            // Externe Schnittstellen
            // Finanzbuchhaltung
            // Artikelimport
            // Karteiimport
            // Bonuskunden
            // webreports
            else if (einstellungenAllgemein.Reservierung == 2 ||
                einstellungenAllgemein.Reservierung == 3 ||
                einstellungenAllgemein.Wawi == 4 ||
                einstellungenAllgemein.Wawi == 6 ||
                einstellungenAllgemein.Hotel == 16 ||
                einstellungenAllgemein.Hotel == 17 ||
                einstellungenAllgemein.Hotel == 18 ||
                einstellungenAllgemein.Hotel == 19 ||
                einstellungenAllgemein.Hotel == 20 ||
                einstellungenAllgemein.Hotel == 24 ||
                einstellungenAllgemein.Hotel == 25 ||
                einstellungenAllgemein.Hotel == 26 ||
                einstellungenAllgemein.Hotel == 27 ||
                einstellungenAllgemein.Hotel == 28 ||
                einstellungenFibu.Any(x => x.Art == 11) ||
                (!einstellungenFibu.Any() && einstellungenAllgemein.Fibu == 11) ||
                einstellungenAllgemein.Bonus == 2 ||
                einstellungenAllgemein.ArtikelImport == 3 ||
                einstellungenAllgemein.ArtikelImport == 4 ||
                einstellungenAllgemein.KarteiImport == 2 ||
                einstellungenAllgemein.WebReports)
            {
                processList.Add(new ModulModel
                {
                    ModulName = "Interfaces",
                    ModulTyp = ModulModel.Type.Interfaces
                });
            }
            #endregion


            // May be empty when every workstation is locked or of an unmapped type and no global
            // condition holds; the caller also gets an empty list when a read failed.
            return processList;
        }

        /// <summary>
        /// Returns the Art and Uhrzeit values of the 'FA' row under those keys. With no matching
        /// row, or on any error, the dictionary is empty.
        /// </summary>
        public Dictionary<string, int> ReadTageswechselValues()
        {
            try
            {
                var values = new Dictionary<string, int>();
                using (var command = _db.CreateCommand())
                {
                    command.CommandText = @"
                        SELECT fataart, fatauhrz 
                        FROM kafasql 
                        WHERE fakey = 'FA'";
                    using (var reader = command.ExecuteReader())
                    {
                        // With a second matching row, Add would throw on the duplicate "Art" key.
                        // The catch then logs it and the method returns an empty dictionary
                        // instead of the first row's values.
                        while (reader.Read())
                        {
                            // GetInt32 throws on NULL or a non-integer column, so one bad value
                            // sends the whole call to the empty-result path.
                            values.Add("Art", reader.GetInt32(0));
                            values.Add("Uhrzeit", reader.GetInt32(1));
                        }
                    }
                }
                return values;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "DB-Fehler beim Lesen | Funktion: ReadTageswechselValues");
            }
            return new Dictionary<string, int>();
        }

        /// <summary>
        /// Sets the license number together with faablaufdatum 999999 on every row of kafasql,
        /// because the statement has no WHERE clause. Returns true if the statement ran and false
        /// after logging an error.
        /// </summary>
        public bool UpdateLizenznummer(string lizenznummer)
        {
            try
            {
                using (var command = _db.CreateCommand())
                {
                    command.CommandText = @"
                        UPDATE kafasql 
                        SET faablaufdatum = 999999, falizenznr12 = '" + lizenznummer?.Replace("'", "''") + "'";
                    command.ExecuteNonQuery();
                }
                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Fehler | Funktion: UpdateLizenznummer");
            }
            return false;
        }

        #region classes
        /// <summary>
        /// Holds the 'FA' row of kafasql. Each property keeps its default when its column can't be
        /// read.
        /// </summary>
        private class EinstellungenAllgemein
        {
            public int Hotel { get; set; }
            public int Wawi { get; set; }
            public int Fibu { get; set; }
            public int Reservierung { get; set; }
            public int ArtikelImport { get; set; }
            public int EKarte { get; set; }
            public int KarteiImport { get; set; }
            public int Bonus { get; set; }
            public bool WebReports { get; set; }
            public bool Touchbelegung { get; set; }
            public int Tagesabschluss { get; set; }
            public DateTime TagesabschlussUhrzeit { get; set; }
            public int TagesabschlussWSNR { get; set; }
            public string Lizenzname { get; set; }
        }

        /// <summary>
        /// Holds one kafaxsql row; only faxfibu is kept, and it feeds the Art == 11 Interfaces
        /// check.
        /// </summary>
        private class EinstellungenFibu
        {
            public int Art { get; set; }
        }

        /// <summary>
        /// Holds one kafapsql row. Art selects the switch case, and the other fields decide which
        /// modules that workstation gets.
        /// </summary>
        private class EinstellungenArbeitsplatz
        {
            public int Nr { get; set; }
            public string Bezeichnung { get; set; }
            public int Art { get; set; }
            public int OMArt { get; set; }
            public bool ZimmerAktualisieren { get; set; }
            public bool TouchbelegungAktualisieren { get; set; }
            public int Transfer { get; set; }
            public int Kundendisplay { get; set; }
            public bool IsGesperrt { get; set; }
        }

        /// <summary>
        /// Holds one kafaccsql row. Only the combination Art 2, PepperVersion 1 and
        /// PepperConcurrent is tested, in the admin Interfaces condition.
        /// </summary>
        private class CCTerminal
        {
            public int Art { get; set; }
            public int PepperVersion { get; set; }
            public bool PepperConcurrent { get; set; }
        }
        #endregion
    }
}
