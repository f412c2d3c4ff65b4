/*
 * Shows a dialog that lets the user map each source path recorded in an object file to a file on
 * disk. SetObjFileMapDictionary must be called first: it stores the shared dictionary, fills the
 * grid with one row per entry and reports whether every alias already exists. Later edits, file
 * picks and folder picks all go through UpdateGridInformation or write AliasSourceFilePath
 * directly, so the grid and the dictionary records change together. The icon column holds the
 * strings "fileFound" or "fileNotFound", which CellFormatting turns into images at display time.
 * Finish passes the dictionary to ObjProjectUtilities.CopyFilesToProjectDir; Cancel closes without
 * copying.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;


namespace Teltarex.VsIde.AvrStudio.Project.ObjProjects.UI
{
    public partial class ObjFilePathRemapperUI : System.Windows.Forms.Form
    {
        /// <summary>
        /// Keyed by the original path recorded in the object file, which is also the text in grid
        /// column 1; the same records are edited in place, so the caller sees every change.
        /// </summary>
        private IDictionary<string, ObjProjFileMapperInfo> ObjectFileToDiskFileMapper;

        public ObjFilePathRemapperUI()
        {
            InitializeComponent();        
        }

        private void ObjFilePathRemapper_Load(object sender, EventArgs e)
        {
            rtbRemapperInformation.Text = Resources.InstructionsForFileRemapperDialog;
        }

        /// <summary>
        /// Only the display value changes, so the cell keeps its flag string and later code can
        /// still compare and overwrite it. A null or unknown string is left as it is.
        /// </summary>
        private void dgvRemapperGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (dgvRemapperGridView.Columns[e.ColumnIndex].Name.Equals("colIcon"))
            {
                string strValue = e.Value as string;

                if (strValue == null)
                    return;

                if (strValue == "fileFound")
                {
                    e.Value = Resources.tick.ToBitmap();
                }

                if (strValue == "fileNotFound")
                {
                    e.Value = Resources.warning.ToBitmap();
                }
            }
        }

        private void dgvRemapperGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Column 2 holds the alias the user just typed; the row's original path is read again
            // inside UpdateGridInformation.
            if (dgvRemapperGridView.Columns[e.ColumnIndex].Name.Equals("colAliasFilePath"))
            {   
                DataGridViewCell orginalCell = dgvRemapperGridView[2, e.RowIndex];
                string strUserInputPath = orginalCell.Value as string;

                UpdateGridInformation(e.RowIndex, strUserInputPath);
            }
        }

        private void dgvRemapperGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (dgvRemapperGridView.Columns[e.ColumnIndex].Name.Equals("colControl"))
            {
                OpenFileDialog dlgOpenFile = new OpenFileDialog();

                // FilterIndex is 1-based, so 2 opens the dialog on "All Files".
                dlgOpenFile.Filter = "AVR Source Files (*.c;*.h;*.asm)|*.c;*.h;*.asm;|All Files (*.*)|*.*";
                dlgOpenFile.FilterIndex = 2;
                dlgOpenFile.RestoreDirectory = true;
                dlgOpenFile.Multiselect = false;

                DataGridViewCell orginalCell = dgvRemapperGridView[1, e.RowIndex];
                string strOrginalPath = orginalCell.Value as string;
                string strFileName = Path.GetFileName(strOrginalPath);

                // With an original path such as "C:\src\main.c" the title reads "Remap main.c".
                dlgOpenFile.Title = "Remap " + strFileName;        

                if (dlgOpenFile.ShowDialog() == DialogResult.OK)
                {  
                    UpdateGridInformation(e.RowIndex, dlgOpenFile.FileName);

                    // After one file is picked, its folder is searched for the other entries still
                    // marked for remapping.
                    string strParentPath = Path.GetDirectoryName(dlgOpenFile.FileName);
                    ResolveFilePathUsingParent(strParentPath);
                }
                dlgOpenFile.Dispose();
            }       
        }

        /// <summary>
        /// Call this before the dialog is used, since every other method reads the dictionary it
        /// stores. Returns false as soon as one alias is missing, and also for an empty dictionary.
        /// </summary>
        public bool SetObjFileMapDictionary(IDictionary<string, ObjProjFileMapperInfo> lDict)
        {
            ObjectFileToDiskFileMapper = lDict;
            CreateUserCtrlCollection();
            return _CheckSourceFilesFound();
        }

        /// <summary>
        /// Replaces the whole grid with the single row for this path; if the path is not a key, the
        /// grid is left unchanged.
        /// </summary>
        public void ResolveFilePath(string strOrgFilePath)
        {
            if (ObjectFileToDiskFileMapper.ContainsKey(strOrgFilePath))
            {
                ObjProjFileMapperInfo rMapInfo = ObjectFileToDiskFileMapper[strOrgFilePath];
                string strFlag = rMapInfo.AliasSourceFilePathExists ? "fileFound" : "fileNotFound";

                dgvRemapperGridView.Rows.Clear();
                dgvRemapperGridView.Rows.Add(new object[] { strFlag, rMapInfo.OrginalFilePathRecordedInObjectFile,
                                                            rMapInfo.AliasSourceFilePath, "..." });
            }
        }

        /// <summary>
        /// Returns true only when the user confirms a folder. The grid is then rebuilt with just
        /// the entries whose original path contains absoluteFolderPath, each with its alias
        /// rewritten under the chosen folder.
        /// </summary>
        public bool ResolveFolderPath(string absoluteFolderPath)
        {
            bool boolRetVal = false;

            FolderBrowserDialog folderBrowseDialog = new FolderBrowserDialog();
            folderBrowseDialog.ShowNewFolderButton = false;

            if (folderBrowseDialog.ShowDialog() == DialogResult.OK)
            {
                boolRetVal = true;
                string strSelectedPath = folderBrowseDialog.SelectedPath;

                dgvRemapperGridView.Rows.Clear();

                foreach (KeyValuePair<string, ObjProjFileMapperInfo> CurrItem in ObjectFileToDiskFileMapper)
                {
                    ObjProjFileMapperInfo currUserCtrl = CurrItem.Value;
                    string strOrgFilePath = CurrItem.Key;

                    if (strOrgFilePath.Contains(absoluteFolderPath))
                    {
                        int index = strOrgFilePath.LastIndexOf(absoluteFolderPath);
                        string strBasePathOfFolder = strOrgFilePath.Substring(0, index);
                        strBasePathOfFolder += absoluteFolderPath;
                        int Length = strBasePathOfFolder.Length;
                        // Keeps the tail of the original path from the last character of the
                        // folder text onward. With absoluteFolderPath "src\" and original
                        // "C:\a\src\x.c", index is 5, Length is 9, and the tail is "\x.c", which
                        // is appended to the selected path.
                        string strNameOfFile = strOrgFilePath.Substring(Length - 1, strOrgFilePath.Length - Length + 1);

                        string strFinalPath = strSelectedPath + strNameOfFile;
                        currUserCtrl.AliasSourceFilePath = strFinalPath;
                        string strFlag = currUserCtrl.AliasSourceFilePathExists ? "fileFound" : "fileNotFound";

                        dgvRemapperGridView.Rows.Add(new object[] { strFlag, currUserCtrl.OrginalFilePathRecordedInObjectFile,
                                                                    currUserCtrl.AliasSourceFilePath, 
                                                                    "..."});
                    }
                }
            }
            else
            {
                boolRetVal = false;
            }
            folderBrowseDialog.Dispose();

            return boolRetVal;

        }

        private void ResolveFilePathUsingParent(string strParentPath)
        {
            foreach (KeyValuePair<string, ObjProjFileMapperInfo> CurrItem in ObjectFileToDiskFileMapper)
            {
                ObjProjFileMapperInfo rMapInfo = CurrItem.Value;

                // Entries already resolved are skipped, so a path that was set earlier is not
                // overwritten by a file of the same name.
                if (rMapInfo.ShouldRemapFile == true)
                {
                    string strFileName = Path.GetFileName(rMapInfo.OrginalFilePathRecordedInObjectFile);
                    string strTempPath = Path.Combine(strParentPath, strFileName);

                    if (File.Exists(strTempPath))
                    {
                        rMapInfo.AliasSourceFilePath = strTempPath;
                        // Cleared here so the next search does not pick this entry up again.
                        rMapInfo.ShouldRemapFile = false;
                        // The grid may show only some entries, so the row is found by its
                        // original path (column 1).
                        foreach (DataGridViewRow row in dgvRemapperGridView.Rows)
                        {
                            if (rMapInfo.OrginalFilePathRecordedInObjectFile.Equals(row.Cells[1].Value))
                            {
                                UpdateGridInformation(row.Index, strTempPath);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds one row per dictionary entry, in enumeration order; the grid is not cleared first.
        /// </summary>
        private void CreateUserCtrlCollection()
        {
            foreach (KeyValuePair<string, ObjProjFileMapperInfo> CurrItem in ObjectFileToDiskFileMapper)
            {
                ObjProjFileMapperInfo rMapInfo = CurrItem.Value;
                string strFlag = rMapInfo.AliasSourceFilePathExists ? "fileFound" : "fileNotFound";

                dgvRemapperGridView.Rows.Add(new object[] { strFlag, rMapInfo.OrginalFilePathRecordedInObjectFile,
                                                            rMapInfo.AliasSourceFilePath, "..." });
            }        
        }

        private bool _CheckSourceFilesFound()
        {
            bool boolRetval = false;
            // Stops at the first entry whose alias does not exist, so the result is true only when
            // every alias exists.
            foreach (KeyValuePair<string, ObjProjFileMapperInfo> lkvp in ObjectFileToDiskFileMapper)
            {
                
                ObjProjFileMapperInfo rObjProjMapInfo = lkvp.Value;
                boolRetval = rObjProjMapInfo.AliasSourceFilePathExists;

                if (!boolRetval)
                    return boolRetval;
            }

            return boolRetval;
        }

        /// <summary>
        /// Writes the alias into the grid and into the matching record, then sets the icon flag and
        /// ShouldRemapFile from AliasSourceFilePathExists, which is read after the new path is
        /// assigned. A row whose original path is not a key only has its cell text changed.
        /// </summary>
        private void UpdateGridInformation(int RowIndex, string strAliasFilePath)
        {
            DataGridViewCell orginalCell = dgvRemapperGridView[1, RowIndex];
            string strOrginalPath = orginalCell.Value as string;

            orginalCell = dgvRemapperGridView[2, RowIndex];
            orginalCell.Value = strAliasFilePath;

            if (ObjectFileToDiskFileMapper.ContainsKey(strOrginalPath))
            {
                ObjProjFileMapperInfo rMapInfo = ObjectFileToDiskFileMapper[strOrginalPath];

                rMapInfo.AliasSourceFilePath = strAliasFilePath;
                if (rMapInfo.AliasSourceFilePathExists)
                {
                    rMapInfo.ShouldRemapFile = false;

                    orginalCell = dgvRemapperGridView[0, RowIndex];
                    orginalCell.Value = "fileFound";

                    orginalCell = dgvRemapperGridView[2, RowIndex];
                    orginalCell.Value = strAliasFilePath;
                }
                else
                {
                    rMapInfo.ShouldRemapFile = true;

                    orginalCell = dgvRemapperGridView[0, RowIndex];
                    orginalCell.Value = "fileNotFound";

                    // A path that does not exist is not kept in the record, so an unresolved entry
                    // holds an empty alias while the grid still shows the typed text.
                    rMapInfo.AliasSourceFilePath = string.Empty;
                }
            }
        }

        private void btnFinish_Click(object sender, EventArgs e)
        {
            // Copying happens before the form closes; Cancel skips this step.
            ObjProjectUtilities.CopyFilesToProjectDir(ObjectFileToDiskFileMapper);
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

    }
}
