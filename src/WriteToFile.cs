/*
 * At startup makes sure the Assets/Data folder exists, then either creates the output file with
 * two fixed text lines or, if it already exists, appends the world position of each assigned
 * transform.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Rendering;

public class WriteToFile : MonoBehaviour
{
    public List<Transform> transforms = new List<Transform>();
    /// <summary>
    /// Relative path, resolved against the process's working directory.
    /// </summary>
    private const string FilePath = "Assets/Data/Output.txt";

    void Start()
    {
        // 写入数据到文件
        WriteDataToFile();
    }
    private void WriteDataToFile()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath));

        // 如果文件不存在，则创建并写入数据
        if (!File.Exists(FilePath))
        {
            using (StreamWriter writer = new StreamWriter(FilePath))
            {
                writer.WriteLine("Hello, this is some data!");
                writer.WriteLine("This is another line of data.");
            }
        }
        else
        {
            // AppendText keeps the existing contents and writes after them.
            using (StreamWriter writer = File.AppendText(FilePath))
            {
                for (int i = 0; i < transforms.Count; i++)
                {
                    Debug.Log(transforms[i].position);
                    writer.WriteLine(transforms[i].position);
                }
            }
        }

        // Logged after either branch; an exception during writing would skip it.
        Debug.Log("Data written to file successfully.");
    }
}
