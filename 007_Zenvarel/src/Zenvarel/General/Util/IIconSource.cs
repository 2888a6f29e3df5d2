namespace Zenvarel.General.Util
{
	/// <summary>
	/// Describes an object whose Icon can be got.
	/// </summary>
	public interface IIconSource
	{
		/// <summary>
		/// Gets the Icon for this element.
		/// </summary>
		PCSImage getIcon();
		
		PCSImage getIcon(object o);
		
		int getIconIndex(object o);
	}
   
    /// <summary>
    /// Image index for basic icons
    /// </summary>
    public enum PCSImage : int
    {
      /// <summary>
      /// Each value is an image index. The explicit numbers fix which image each entry selects, so
      /// new entries should take the next free number instead of renumbering existing ones.
      /// </summary>
      Default                  =0,
      SerialNumber             =1,
	  PartDataName				=2,
	  PartDataSet				=3,
	  FileFormat				=4,
	  UserName					=5,
	  MouldName					=6,  
      UserDefinedName           =7,
      MachineName               =8,
      InjectionPartNumber       =9,
      ArticleNumber             =10,
      MaterialName              =11,
      MasterDataSet             =12,
      Note                      =13,
      MachineConnectionOnline   =14,
      MachineConnectionOffline  =15,
      MachineAlarm              =16,
      MachineNoAlarm            =17,
      MachineChangeEvent        =18,
      MachineOperationModeManual =19,
      MachineOperationModeFullAuto=20,
      MachineOperationModeSemiAuto=21,
      MachineProductionRunning  =22,
      MachineProductionStop     =23,
      MachinePartData           =24
	}
}
