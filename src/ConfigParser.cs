/*
 * Turns an XML file of level maps into a list of GameMap objects. parseConfig points Parse at
 * config.xml in the streaming assets folder. Parse loads the document and visits each map element,
 * copying its id, width, height and data text. It then hands the comma-separated data to parseMap,
 * which builds a flat row-major grid of cell values.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public static class ConfigParser
{
    public static List<GameMap> parseConfig()
    {
        LogLog.Log("Parse config file...");
        var levels = Parse(Application.streamingAssetsPath + "/config.xml");
        return levels;
    }

    public static List<GameMap> Parse(string pathToFile)
    {
        LogLog.Log("Trying to parse: " + pathToFile);
        XmlDocument doc = new XmlDocument();
        // A null resolver stops the loader from fetching external DTDs or entities while reading
        // the file.
        doc.XmlResolver = null;
        doc.Load(pathToFile);
        XmlNodeList mapsNodes = doc.DocumentElement.SelectNodes("//config/maps/map");

        var maps = new List<GameMap>();

        foreach (XmlNode iMapNode in mapsNodes)
        {
            GameMap map = new GameMap();
            // If the id, width or height attribute is missing, Attributes[...] returns null and
            // the parse throws; a non-numeric value throws FormatException from Convert.
            map.id = System.Convert.ToInt32(iMapNode.Attributes["id"].InnerText);
            map.width = System.Convert.ToInt32(iMapNode.Attributes["width"].InnerText);
            map.height = System.Convert.ToInt32(iMapNode.Attributes["height"].InnerText);

            map.data = iMapNode.SelectSingleNode("data").InnerText;

            map.mapArray = parseMap(map.width, map.height, map.data);

            maps.Add(map);
        }

        return maps;
    }

    static int[] parseMap(int width, int height, string data)
    {
        char[] delimiters = new char[] { ',' };
        string[] values = data.Split(delimiters);
        var mapList = new List<byte>();
        foreach (string iString in values)
        {
            // Each trimmed value must be a whole number from 0 to 255, or Convert.ToByte throws;
            // an empty entry, such as the one after a trailing comma, throws as well.
            var mapVal = System.Convert.ToByte(iString.Trim());
            mapList.Add(mapVal);
        }

        var map = new int[height * width];
        var count = 0;
        for (int i = 0; i < height; i++)
        {
            for (int j = 0; j < width; j++)
            {
                // Cells are stored row by row: with width 3, row 1 column 2 lands at 1*3+2 = 5.
                // Fewer than width*height values throws out of range, and extra values are
                // ignored.
                map[i * width + j] = mapList[count++];
            }
        }

        return map;
    }
}
