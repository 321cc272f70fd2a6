/*
 * Root item for a model file, holding an SdxElement of nodes; its file name comes from SdxData,
 * given an empty load case and the STRUCTURE tag.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;

namespace ResultsExplorer.Sdx
{
  public class SdxStructure : SdxMultiFormatItem
  {
    private SdxStructure(SdxItem parent, string nodeName) : base(parent, nodeName)
    {
      // Element is parented to the given parent, which Create passes as null, so its guid comes
      // from SdxData's current guid.
      Element = SdxElement.Create(parent);
    }

    public SdxElement Element
    { get; set; }

    public static SdxStructure Create()
    {
      return new SdxStructure(null, "s_model");
    }

    public static string GetFileName()
    {
      return SdxData.GetResultFileName(string.Empty, "STRUCTURE");
    }

    #region SdxItem

    public override bool IsValid()
    {
      return true;
    }

    #endregion

    public static string MergeFiles(List<string> paths, string outputDirectory)
    {
      if (paths.IsNullOrEmpty())
      {
        return string.Empty;
      }

      SdxStructure model = null;
      foreach (string path in paths)
      {
        SdxStructure pmodel = Create();
      }

      return model.Path;
    }
  }
}
