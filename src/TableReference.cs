/*
 * Scene scripts read the Table component from this table object.
 */
using UnityEngine;

public class TableReference : MonoBehaviour
{
    public GameObject table;
}
