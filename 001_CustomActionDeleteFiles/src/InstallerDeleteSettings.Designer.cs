namespace CustomActionDeleteFiles
{
using System.ComponentModel;

public partial class InstallerDeleteSettings
  {
    /// <summary> 
    /// Designer variable used to keep track of non-visual components.
    /// </summary>
    private IContainer components;

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
    }

    #endregion
  }
}
