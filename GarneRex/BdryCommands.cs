/*
 * Holds the CAD commands. EGBDRY checks expiry and may show a login dialog. It then asks for a
 * selection, cuts each supported curve into straight pieces and lets BdryCalculator draw outlines
 * inside one transaction, which it commits. EGBDRYSETTINGS edits a view model built from the
 * shared settings, and EGBDRYABOUT shows a dialog.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using EGBase;
using GalleNo;
using PridaVex;
using System.Linq;

namespace GarneRex
{
    /// <summary>
    /// The commands the CAD program calls. The boundary command touches no WPF type before the
    /// expiry check, so it starts where WPF is missing.
    /// </summary>
    public class BdryCommands
    {
        [CommandMethod("EGBDRY")]
        public void Boundary()
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            // An expired product prints its expiry date in the current culture's short date format
            // and stops before any selection or transaction.
            if (!LicenseValidator.IsProductAlive())
            {
                doc.Editor.WriteMessage($"\nGarneRex expired on {LicenseValidator.ExpiryDate:d}.\n");
                return;
            }
            // The dialog's outcome is not checked, so drawing goes on once the login window
            // closes.
            if (LoginHelper.LoginWindowDisplayStatus())
            {
                ShowLoginWindow();
            }
            DrawBoundaries(doc);
        }

        [CommandMethod("EGBDRYSETTINGS")]
        public void Settings()
        {
            var settings = EGBase.GeneralSettings.Instance;
            var viewModel = settings.CreateViewModel();
            var dlg = new EGDlgHost("Boundary Settings", new UCBdrySettings { DataContext = viewModel }, DlgButtonStyle.ApplyClose);
            // OK and Apply both copy the same view model back, so Apply can be pressed repeatedly
            // and OK still writes the latest edits.
            dlg.OKClicked += (s, e) => settings.ApplyFromViewModel(viewModel);
            dlg.ApplyClicked += (s, e) => settings.ApplyFromViewModel(viewModel);
            EGUIHelper.ShowDialogPopup(dlg);
        }

        [CommandMethod("EGBDRYABOUT")]
        public void About()
        {
            EGUIHelper.ShowDialogPopup(new EGDlgHost("About", new UCEGBdryAbout(), DlgButtonStyle.Close));
        }

        private static void ShowLoginWindow()
        {
            EGUIHelper.ShowDialogPopup(new EGDlgHost("Login", new UCLoginWindow(), DlgButtonStyle.Close));
        }

        private static void DrawBoundaries(Document doc)
        {
            var sel = doc.Editor.GetSelection();
            // Any status other than OK, such as an empty or cancelled pick, ends the command
            // before a transaction starts.
            if (sel.Status != PromptStatus.OK)
            {
                doc.Editor.WriteMessage("\nNo line work selected.\n");
                return;
            }
            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                // Objects of other types are dropped without a message. A kept curve that yields
                // no segments is dropped too, and the command only complains when nothing at all
                // is left.
                var entities = sel.Value.GetObjectIds().Select(id => tr.GetObject(id, OpenMode.ForRead))
                    .Where(o => o is Line || o is Polyline || o is Polyline2d || o is Circle || o is Arc || o is Ellipse || o is Spline)
                    .Select(o => new BdryExtentEntity((Curve)o)).Where(e => e.ChildExtents.Count > 0).ToList();
                if (entities.Count == 0)
                {
                    doc.Editor.WriteMessage("\nNo lines, polylines, circles, arcs, ellipses or splines selected.\n");
                    return;
                }
                var outlines = new BdryCalculator().Calculate(doc.Database, tr, entities);
                // Commit comes before the count is written; without it the outlines added by
                // Calculate would be undone when the transaction is disposed.
                tr.Commit();
                doc.Editor.WriteMessage($"\n{outlines.Count} outline(s) drawn.\n");
            }
        }
    }
}
