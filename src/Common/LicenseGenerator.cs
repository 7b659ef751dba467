/*
 * Builds encrypted licence strings for a fixed catalogue of products. The constructor fills the
 * catalogue and the random source. Lookups pick a ProductInfo by description or product code, and
 * GenerateLicense turns it into a ';'-separated KEY=value text encrypted under the product code
 * joined to Code. LicenseManager.CheckValid builds the same key, splits on ';' and '=' and reads
 * ENDDATE, so field names and separators must stay in step with it.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Linq;
using System.Collections.Generic;
using System.Security.Cryptography;

using System.Resources;

namespace Melsarex.Common
{
    public class LicenseGenerator
    {
        /// <summary>
        /// LicenseManager builds its decryption key from this same field, so both sides read the
        /// same value.
        /// </summary>
        public static string Code="YOUR_LICENSE_CODE";
        private Random myRandom;
        private List<ProductInfo> Products;
                                                
        private string version = "3.0";
        
        public LicenseGenerator ()
        {
            Products = new List<ProductInfo> ();
            
            initProducts ();

            myRandom = new Random ();
        }
        /// <summary>
        /// Each product starts from ProductInfo's defaults (2 users, OWNER empty, end 14 days from
        /// construction) and overrides some of them; Base, for example, keeps MAXUSERS 2 and adds
        /// CONNECTIONS=2.
        /// </summary>
        private void initProducts ( )
        {
            ProductInfo p;

            p = new ProductInfo ("TeamPlayer3Lite");
            p.Description = "TeamPlayer3 Lite";
            p.MaxUsers = 3;
            
            Products.Add (p);

            p = new ProductInfo ("TeamPlayer3Base");
            p.Description = "TeamPlayer3 Base";
            p.AddArgument ("CONNECTIONS", "2");
            
            Products.Add (p);

            p = new ProductInfo ("TeamPlayer3Plus");
            p.Description = "TeamPlayer3 Plus";
            p.AddArgument ("CONNECTIONS", "2");
                        
            Products.Add (p);

            p = new ProductInfo ("TeamPlayer3MultiSeat");
            p.Description = "TeamPlayer3 MultiSeat";
            p.MaxUsers = 4;

            Products.Add (p);

            p = new ProductInfo ("ParticitooSkype");
            p.Description = "Particitoo for Skype";
            p.MaxUsers = 1;
            p.AddArgument ("REMOTE_USERS", "10");

            Products.Add (p);
        }
        public ProductInfo GetProductByDescription (string description)
        {
            // First throws InvalidOperationException when nothing matches; with equal
            // descriptions, the earliest added entry wins.
            IEnumerable<ProductInfo> records = from p in Products where p.Description == description select p;
            
            return records.First ();
        }
        public ProductInfo GetProductByProductCode (string productcode)
        {
            // Returns the catalogue's own object, so edits to it such as SetTrial carry into later
            // licences made from it; Clone gives a separate copy.
            IEnumerable<ProductInfo> records = from p in Products where p.ProductCode == productcode select p;

            return records.First ();
        }
        public ProductInfo GetProductByCode (string productcode)
        {
            IEnumerable<ProductInfo> records = from p in Products where p.ProductCode == productcode select p;

            return records.First ();
        }
        public List <string> ProductList
        {
            get
            {
                IEnumerable<string> records = from d in Products select d.Description;
                return records.ToList ();
            }
        }
        public string GenerateLicense (ProductInfo productinfo)
        {
            Encryptor enc = new Encryptor (productinfo.ProductCode + Code);
            string result;
            
            result = "VERSION="+ version + ";";
            // Next(9999) gives 0 to 9998, so licences made from equal fields usually differ in
            // text.
            result += "Q="+(myRandom.Next (9999)).ToString () + ";";
            // EndDate travels as the raw ticks of a local DateTime, which LicenseManager turns
            // back with new DateTime(ticks) and compares to DateTime.Now.
            result += "ENDDATE=" + (productinfo.EndDate.Ticks).ToString ()+ ";";

            result += "MAXUSERS=" + productinfo.MaxUsers + ";";
            // The arguments close the text with no trailing ';'; for Lite the plain text is
            // VERSION=3.0;Q=n;ENDDATE=ticks;MAXUSERS=3;OWNER= .
            result += productinfo.GetArguments ();

            return enc.Enc (result);
        }
    }

    public class ProductInfo :ICloneable
    {
        public string ProductCode;
        public Dictionary<string, string> Arguments;

        public string Description;

        public DateTime EndDate;

        public int MaxUsers;

        public ProductInfo (string productcode)
        {
            this.ProductCode = productcode;
            this.MaxUsers = 2;
            this.EndDate = DateTime.Now.AddDays (14);

            this.Arguments =new Dictionary<string,string>();
            this.AddArgument ("OWNER","");
        }
        public void SetTrial ()
        {
            this.SetArgument ("OWNER", "trial");
            this.EndDate = DateTime.Now.AddDays (14);
        }
        /// <summary>
        /// Keeps the first value for a key, and a second AddArgument with the same key is ignored.
        /// </summary>
        public void AddArgument (string key, string default_value)
        {
            if (!this.Arguments.ContainsKey (key))
            {
                this.Arguments.Add (key, default_value);
            }
        }
        public string GetArguments()
        {
            List<string> list=new List<string>();

            foreach (string k in this.Arguments.Keys)
            {
                // Keys are upper-cased here, so the licence text carries upper-case names whatever
                // case they were added in.
                list.Add ( k.ToUpper() +"="+this.Arguments[k]);
            }
            return String.Join (";", list.ToArray ());
        }
        /// <summary>
        /// Changes only keys already present; an unknown key is dropped silently, so new keys must
        /// go through AddArgument first.
        /// </summary>
        public void SetArgument(string key,string value)
        {
            if (this.Arguments.ContainsKey (key))
            {
                this.Arguments[key] = value; 
            }
        }

        public object Clone()
        {
            // The new instance starts with its own constructor defaults, and the copied argument
            // keys go through AddArgument upper-cased.
            ProductInfo p = new ProductInfo (this.ProductCode);
            p.EndDate = this.EndDate;
            p.MaxUsers = this.MaxUsers;
            p.Description = this.Description;

            foreach (string k in this.Arguments.Keys)
            {
                p.AddArgument (k.ToUpper(), this.Arguments[k]);
            }

            return p;
        }
    }
}
