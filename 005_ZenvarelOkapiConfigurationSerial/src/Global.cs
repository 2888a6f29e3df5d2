/*
 * Settings that apply across the whole configuration: name resolution, product, master computer,
 * XFi type, gateway update mode, online viewer mode and time synchronisation. Product and Master
 * start as fresh instances, so they can be read before any assignment, though the setters accept
 * null.
 */
namespace Zenvarel.Okapi.Configuration.SerializeModel
{
    public class Global
    {
        private bool nameResolution;

        private Product product = new Product();

		private Master masterComputer = new Master();

		/// <summary>
		/// These two defaults hold until a value is assigned: X2FiVisualStudioRelease and
		/// StopCopyStart.
		/// </summary>
		private XFiType xfiType = XFiType.X2FiVisualStudioRelease;

		private GatewayUpdateMode gatewayUpdateMode = GatewayUpdateMode.StopCopyStart;

		/// <summary>
		/// Has no initializer, so it holds the enum's zero value until set.
		/// </summary>
		private OnlineViewerMode onlineViewerMode;

		/// <summary>
		/// Time sync defaults to on, while the zone id and source device below start null.
		/// </summary>
		private bool syncTimeOn = true;

		private string syncTimeZoneId;

		private string syncTimeFromDevice;

		public Master Master
		{
			get {
				return this.masterComputer;
			}
			set {
				this.masterComputer = value;
			}
		}

        public bool NameResolution
        {
            get
            {
                return nameResolution;
            }
            set
            {
                nameResolution = value;
            }
        }

		public Product Product
		{
			get {
				return product;
			}
			set {
				product = value;
			}
		}
		
		public XFiType XFiType
		{
			get {
				return xfiType;
			}
			set {
				xfiType = value;
			}
		}

		public OnlineViewerMode OnlineViewerMode
		{
			get {
				return onlineViewerMode;
			}
			set {
				onlineViewerMode = value;
			}
		}

		public GatewayUpdateMode GatewayUpdateMode
		{
			get {
				return gatewayUpdateMode;
			}
			set {
				gatewayUpdateMode = value;
			}
		}
		
		public bool SyncTimeOn
		{
			get {
				return syncTimeOn;
			}
			set {
				syncTimeOn = value;
			}
		}

		public string SyncTimeZoneId
		{
			get {
				return syncTimeZoneId;
			}
			set {
				syncTimeZoneId = value;
			}
		}
		
		public string SyncTimeFromDevice
		{
			get {
				return syncTimeFromDevice;
			}
			set {
				syncTimeFromDevice = value;
			}
		}
    }
}
