/*
 * Holds one product's integer fields as public data, and nothing in this class reads or checks
 * them.
 */
using System.Xml.Serialization;
using UnityEngine;

namespace TallaRen
{
    /// <summary>
    /// 商品对象
    /// </summary>
    public class Product
    {
        public int gameID;
        public int productID;
        public int type;
        public int count;
        public int countDecimal;
        public int diamondCent;
    }
}
