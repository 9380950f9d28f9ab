// Stand-in for SVGImporter (vector graphics for Unity UI): an SVGAsset is a blank placeholder and an
// SVGImage a graphic that holds the asset it shows. Nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace SVGImporter
{
    public class SVGAsset : Object
    {
    }

    public class SVGImage : Graphic
    {
        public SVGAsset vectorGraphics;
    }
}
