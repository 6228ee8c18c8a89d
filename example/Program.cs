/*
 * Opens the register folder named by the first argument and prints the licence name, the
 * day-change flag, its values and each workstation module. If a second argument is given, it
 * writes it as the licence number and prints the result. When the constructor throws, including
 * when no argument is given and args[0] is out of range, only the exception message goes to stderr
 * and the exit code is 1.
 */
using System;
using X3000_ControlCenterData;

namespace X3000_ControlCenterExample
{
    // Runs every job of clsDBIF_ControlCenter on a register folder:
    // dotnet run --project example -- <register folder> [licence number]
    public static class Program
    {
        public static int Main(string[] args)
        {
            clsDBIF_ControlCenter db;
            try
            {
                db = new clsDBIF_ControlCenter(args[0]);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                return 1;
            }

            // Disposing closes the connection after all reads and the optional update have run.
            using (db)
            {
                Console.WriteLine("Lizenzname: " + db.ReadLizenzname());
                Console.WriteLine("Tageswechsel aktiv: " + db.ReadTageswechselIsActiveFlag());
                foreach (var value in db.ReadTageswechselValues())
                {
                    Console.WriteLine($"Tageswechsel {value.Key}: {value.Value}");
                }
                foreach (var modul in db.ReadWorkstations())
                {
                    Console.WriteLine($"Modul WsNr={modul.WsNr} Typ={modul.ModulTyp} Name={modul.ModulName} RunAsAdmin={modul.RunAsAdmin}");
                }
                // The licence number is only written when a second argument follows the folder.
                if (args.Length > 1)
                {
                    Console.WriteLine("UpdateLizenznummer: " + db.UpdateLizenznummer(args[1]));
                }
            }
            return 0;
        }
    }
}
