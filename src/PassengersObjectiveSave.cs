/*
 * Saves one free-flight objective of any kind as a plain record. Each Create method fills only the
 * fields its kind needs and sets _savetype, which MissionSpot.RestoreObjectives reads to pick a
 * creator.
 */
using UnityEngine;

public class PassengersObjectiveSave
{
    public string _from;
    public string _to;
    public int _passengers;
    public int _dropobject;
    public int _area;
    public int _savetype; //0 - P, 1 - R, 2 - D


    public void CreateP(string from, string to, int passengers)//Passenger save
    {
        _from = from;
        _to = to;
        _passengers = passengers;
        _savetype = 0;
    }

    /// <summary>
    /// _to and _passengers are left unset here; restoring type 1 reads only _from and _area.
    /// </summary>
    public void CreateR(int area, string from)//Rescue save
    {
        _from = from;
        _area = area;
        _savetype = 1;
    }

    public void CreateD(int area, int dropobject, string from)//drop save
    {
        _from = from;
        _dropobject = dropobject;
        _area = area;
        _savetype = 2;
    }

    void Start()
    {
    }

    void Update()
    {
    }
}
