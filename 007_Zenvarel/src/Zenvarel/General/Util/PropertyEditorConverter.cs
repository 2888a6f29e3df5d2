/*
 * Provides two PropertyDescriptor subclasses that describe a property by name, type and category
 * without a real CLR property behind it, so System.ComponentModel-based views can list arbitrary
 * values. DynamicGlobalizedPropertyDescriptor keeps the value in its own field.
 * DynamicDelegateGlobalizedPropertyDescriptor forwards reads and writes to caller-supplied
 * delegates keyed by the property name. Both ignore the component argument. Both look up the
 * display name and description in a named resource table of the owner type's assembly on first
 * use, cache them, and fall back to the raw property name.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Resources;

namespace Zenvarel.General.Util
{
    /// <summary>
    /// Implements a dynamic localized PropertyDescriptor holding a single value.
    /// A passed in resTable is needed to retrieve the localized strings for the property displayname 
    /// (key name=propname) and propertydescription (key name = propname + "Description").
    /// </summary>
    public class DynamicGlobalizedPropertyDescriptor : PropertyDescriptor
    {
        /// <summary>
        /// Both caches use the empty string to mean "not looked up yet", so a resource that yields
        /// an empty string is looked up again on every call.
        /// </summary>
        private string localizedName = string.Empty;
        private string localizedDescription = string.Empty;
        private string m_sPropName = string.Empty;
        private string m_sPropCat = string.Empty;
        /// <summary>
        /// The value lives in the descriptor itself, so every component passed to GetValue/SetValue
        /// sees the same value.
        /// </summary>
        private object m_propValue;
        private Type m_propType;
        private Boolean m_bReadOnly;
        private Boolean m_bExpandable;
        /// <summary>
        /// Base name of the resource table, combined with the owner type's assembly to build the
        /// ResourceManager.
        /// </summary>
        private string m_defaultRes;
        Type m_propOwnerType;

        
        /// <summary>
        /// The base class gets an empty attribute array, so display metadata comes only from the
        /// overrides below.
        /// </summary>
        public DynamicGlobalizedPropertyDescriptor(string sPropName, object propValue, string sPropCat, Type propType, Boolean bReadOnly, Boolean bExpandable, Type propOwnerType, String resTable):
            base(sPropName, new Attribute[0])
        {
            m_sPropName = sPropName;
            m_propValue = propValue;
            m_sPropCat = sPropCat;
            m_propType = propType;
            m_propOwnerType = propOwnerType;
            m_bReadOnly = bReadOnly;
            m_bExpandable = bExpandable;
            m_defaultRes = resTable;
        }

        public override Type ComponentType
        {
            get { return null; }
        }


        public override string DisplayName
        {
            get
            {
                // The lookup runs only while nothing is cached; after a non-empty result the
                // cached name is returned directly.
                if (localizedName.Length == 0) 
                {
                    string sLocalized = null;
                    try
                    {
                        // A missing resource table throws and is swallowed by the catch; a missing
                        // key leaves sLocalized null. Either way the fallback below applies.
                        ResourceManager res = new ResourceManager(m_defaultRes, m_propOwnerType.Assembly);
                        sLocalized = res.GetString(m_sPropName);
                    }
                    catch (Exception e)
                    {
                    }
                    localizedName = (sLocalized!=null)?sLocalized:m_sPropName;
                }
                return localizedName;
            }
        }

 
        public override String Description
        {
            get
            {
                if (localizedDescription.Length == 0)
                {
                    // The key is the property name plus "Description", e.g. "Speed" looks up
                    // "SpeedDescription". The field holds this key only until the result replaces
                    // it.
                    localizedDescription = m_sPropName + "Description";
                    ResourceManager res = new ResourceManager(m_defaultRes, m_propOwnerType.Assembly);
                    string sLocalized =null;
                    try
                    {
                        sLocalized = res.GetString(localizedDescription);
                    }
                    catch (Exception e)
                    {
                    }
                    // Without a description resource, the description repeats the display name,
                    // whether that came from resources or from the raw name.
                    localizedDescription = (sLocalized != null) ? sLocalized : this.DisplayName;
                }
                return localizedDescription;
            }
}

        public override string Category
        {
            get { return m_sPropCat; }
        }
        
        public override Object GetValue(object component)
        {
            // The component argument is ignored; the stored value is returned.
            return m_propValue;
        }

        public override void SetValue(object component, Object value)
        {
            m_propValue = value;
        }

        public override bool CanResetValue(object component)
        {
            return true;
        }

        public override void ResetValue(object component)
        {
            // Resetting clears the stored value to null, and CanResetValue always allows it.
            m_propValue = null;
        }

        public override bool IsReadOnly
        {
            get { return m_bReadOnly; }
        }

        public override string Name
        {
            get { return m_sPropName; }
        }

        public override Type PropertyType
        {
            get { return m_propType; }
        }

        public override bool ShouldSerializeValue(object component)
        {
            // The value is reported as never needing to be persisted.
            return false;
        }
    }

    public delegate void SetValueDelegate(string key, Object value); 
    public delegate object GetValueDelegate(string key);    

     
    /// <summary>
    /// Works like DynamicGlobalizedPropertyDescriptor but holds no value: reads and writes go
    /// through the delegates, keyed by the property name.
    /// </summary>
    public class DynamicDelegateGlobalizedPropertyDescriptor : PropertyDescriptor
    {
        private string localizedName = string.Empty;
        private string localizedDescription = string.Empty;
        private string m_sPropName = string.Empty;
        private string m_sPropCat = string.Empty;
        /// <summary>
        /// Both delegates are called without a null check, so each must be supplied for the
        /// matching operation to work.
        /// </summary>
        private SetValueDelegate m_setValDel;
        private GetValueDelegate m_getValDel;
        private Type m_propType;
        private bool m_bReadOnly;
        private bool m_bExpandable;
        private string m_defaultRes;
        Type m_propOwnerType;

        public DynamicDelegateGlobalizedPropertyDescriptor(string sPropName, SetValueDelegate setValDel, GetValueDelegate getValDel, string sPropCat, Type propType, Boolean bReadOnly, Boolean bExpandable, Type propOwnerType, String resTable) :
            base(sPropName, new Attribute[0])
        {
            m_sPropName = sPropName;
            m_getValDel = getValDel;
            m_setValDel = setValDel;
            m_sPropCat = sPropCat;
            m_propType = propType;
            m_propOwnerType = propOwnerType;
            m_bReadOnly = bReadOnly;
            m_bExpandable = bExpandable;
            m_defaultRes = resTable;
        }


        public override Type ComponentType
        {
            get { return null; }
        }

        public override String DisplayName
        {
            get
            {
                if (localizedName.Length == 0)
                {
                    string sLocalized = null;
                    try
                    {
                        ResourceManager res = new ResourceManager(m_defaultRes, m_propOwnerType.Assembly);
                        sLocalized = res.GetString(m_sPropName);
                    }
                    catch (Exception e)
                    {
                    }
                    localizedName = (sLocalized != null) ? sLocalized : m_sPropName;
                }
                return localizedName;
            }
        }

        public override string Category
        {
            get { return m_sPropCat; }
        }


        public override String Description
        {
            get
            {
                if (localizedDescription.Length == 0)
                {
                    localizedDescription = m_sPropName + "Description";
                    ResourceManager res = new ResourceManager(m_defaultRes, m_propOwnerType.Assembly);
                    string sLocalized = null;
                    try
                    {
                        sLocalized = res.GetString(localizedDescription);
                    }
                    catch (Exception e)
                    {
                    }
                    localizedDescription = (sLocalized != null) ? sLocalized : this.DisplayName;
                }
                return localizedDescription;
            }
        }

        public override Object GetValue(object component)
        {
            // For a descriptor named "Speed" this returns m_getValDel("Speed").
            return m_getValDel(m_sPropName);
        }

        public override void SetValue(object component, Object value)
        {
            m_setValDel(m_sPropName, value);
        }

        public override bool CanResetValue(object component)
        {
            return true;
        }

        public override void ResetValue(object component)
        {
            // Reset goes through SetValue, so the setter delegate receives (name, null).
            SetValue(null, null);
        }

        public override bool IsReadOnly
        {
            get { return m_bReadOnly; }
        }

        public override string Name
        {
            get { return m_sPropName; }
        }

        public override Type PropertyType
        {
            get { return m_propType; }
        }

        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }
    }



}
