/*
 * Data model for the JSON content manifest read and written with Json.NET: an asset_list of
 * entries, each giving an asset's name, uncompressed name, CRC and byte size.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

[Serializable]
public class ManifestInfo
{
// =======================================================================================

    [JsonProperty("asset_list")]
    public List<ManifestAsset> assetList = new List<ManifestAsset>();

// =======================================================================================

    [Serializable]
    public class ManifestAsset
    {
        [JsonProperty("asset_id")]
        public string assetName = string.Empty;

        [JsonProperty("uncompressed_asset_id")]
        public string uncompressed_assetName = string.Empty;

        [JsonProperty("asset_crc")]
        public uint assetCRC;

        [JsonProperty("asset_size")]
        public long assetSize;

        public ManifestAsset()
        {
        }

        /// <summary>
        /// Copies all four fields, so a list built from copies can be pruned or serialized without
        /// changing the source entries.
        /// </summary>
        public ManifestAsset(ManifestAsset src)
        {
            this.assetName = src.assetName;
            this.uncompressed_assetName = src.uncompressed_assetName;
            this.assetCRC = src.assetCRC;
            this.assetSize = src.assetSize;
        }
    }

// =======================================================================================
}
