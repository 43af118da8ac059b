/*
 * Plain holder for one ranking entry: name, device id, score, image id and rank position.
 */
using UnityEngine;

public class RankInfo 
{
    public string name;
    public string device_id;
    public int score;
    public int image_id;
    public int rank;

    public RankInfo()
    {
    }
}
