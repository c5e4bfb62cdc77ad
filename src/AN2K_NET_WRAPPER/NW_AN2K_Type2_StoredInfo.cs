/*
 * Plain data holder with three string fields, Mak, Modl and SerNo, and a list of NW_AN2K_FING_AMP
 * entries.
 */
using System.Collections.Generic;
using An2k_Net_Wrapper_Utilities;

namespace AN2K_NET_WRAPPER
{
    public class NW_AN2K_Type2_StoredInfo
    {
        public string Mak;
        public string Modl;
        public string SerNo;
        public List<NW_AN2K_FING_AMP> amp_list;
    }

}
