/*
 * Keeps an ordered list of blocks in an array that grows on demand, supporting append, insert and
 * remove of single items or ranges. Size counts the live entries at the front of the array, and
 * the rest of the array is spare capacity. Insertions grow the array first and then move the tail
 * right; removals move the tail left over the removed slots.
 */
using System;
using Xceed.Drawing;

namespace Xceed.Pdf.Layout
{


/*- CLASS -----------------------------------------------------------------*/


public class BlockCollection
{


/*- MEMBERS (FIELDS) ------------------------------------------------------*/


private Block[] _buffer;
private int     _size;
private int     _capacity;
/// <summary>
/// Zero makes Grow double the capacity; a positive value is added on each growth instead.
/// </summary>
private int     _growCapacity;


/*- MEMBERS (PROPERTIES) --------------------------------------------------*/
 

public Block[] Buffer {
    // Returns the internal array itself, which is usually longer than Size; entries at and past
    // Size are not items of the collection.
    get {
        return _buffer;
    }
}
public int Size {
    get {
        return _size;
    }
}
/// <summary>
/// Indexes the array directly, so the index is bounded only by the array length, not by Size.
/// </summary>
public Block this[int index] {
    get {
        return _buffer[index];
    }
    set {
        _buffer[index]=value;
    }
}
internal int GrowCapacity {
    get {
        return _growCapacity;
    }
    set {
        _growCapacity=value;
    }
}


/*- MEMBERS (CONSTRUCTORS) ------------------------------------------------*/ 


internal BlockCollection() : this(10) {
}
internal BlockCollection(int capacity) {
    _capacity     =capacity;
    _growCapacity =0;
    _buffer       =new Block[capacity];
    _size         =0;
}


/*- MEMBERS (FUNCTIONS) ---------------------------------------------------*/


private void Grow() {
    // Example: capacity 10 grows to 20 when GrowCapacity is 0, and a capacity of 0 grows to 1, so
    // repeated growth from zero still makes room.
    if (_growCapacity==0)
        _capacity+=Math.Max(_capacity,1);
    else
        _capacity+=_growCapacity;

    Block[] newBuffer=new Block[_capacity];
    for (int i=0;i<_size;i++) newBuffer[i]=_buffer[i];
    _buffer=newBuffer;
}
/// <summary>
/// Moves the items from index to the end right by shift, last item first so none is overwritten
/// before it is copied, then adds shift to Size. The caller must already have room for Size+shift.
/// </summary>
private void ShiftRight(int index,int shift) {

    int a=0;
    while (_size-a>index) {
        a++;
        _buffer[_size+shift-a]=_buffer[_size-a];
        _buffer[_size-a]      =null;
    }
    _size+=shift;
}
/// <summary>
/// Copies the items from index onward down to index-shift, counting only copies whose source and
/// target lie below the current Size, and sets Size to the target start plus that count. Example:
/// Size 5 and Remove(1) call ShiftLeft(2,1); items 2..4 move to 1..3 and Size becomes 1+3=4.
/// </summary>
private void ShiftLeft(int index,int shift) {

    int newIndex=index-shift;
    int copyIndex=index;
    int index2=newIndex;
    int newSize=0;
    while (index2<_size) {
        if (newIndex>=0 && newIndex<_size && copyIndex>=0 && copyIndex<_size) {
            _buffer[newIndex]=_buffer[copyIndex];
            newSize++;
        }
        newIndex++;
        copyIndex++;
        index2++;
    }
    _size=index-shift+newSize;
    if (_size<0) _size=0;
}


/// <summary>
/// Returns the position of the appended item.
/// </summary>
internal int Add(Block value) {
    if (_size>=_capacity) Grow();
    _buffer[_size]=value;
    _size++;
    return _size-1;
}
internal void Add(Block[] buffer) {
    Add(buffer,0,buffer.Length);
}
internal void Add(Block[] buffer,int size){
    Add(buffer,0,size);
}
internal void Add(Block[] buffer,int offset,int size){
    int index=offset;
    int count=buffer.Length;
    // Copies buffer from offset up to the lesser of its length and offset+size, so a size running
    // past the array's end is cut short.
    if (count>offset+size) count=offset+size;
    while(_size+count-index>_capacity) Grow();
    for (;index<count;index++) {
        _buffer[_size]=buffer[index];
        _size++;
    }
}
/// <summary>
/// An index at or beyond Size appends instead, so no gap is left.
/// </summary>
internal void Insert(Block value,int index) {
    if (index>=_size) {Add(value);return;}
    if (_size>=_capacity) Grow();
    ShiftRight(index,1);
    _buffer[index]=value;
}
internal void Insert(Block[] buffer,int index){
    Insert(buffer,0,buffer.Length,index);
}
internal void Insert(Block[] buffer,int size,int index){
    Insert(buffer,0,size,index);
}
/// <summary>
/// Grows first, moves the tail right by the number of items copied, then places them from index
/// onward.
/// </summary>
internal void Insert(Block[] buffer,int offset,int size,int index){
    if (index>=_size) {Add(buffer,offset,size);return;}
    int index2=offset;
    int count=buffer.Length;
    if (count>offset+size) count=offset+size;
    while (_size+count-index2>_capacity) Grow();
    ShiftRight(index,count-index2);
    while (index2<count) {
        _buffer[index]=buffer[index2];
        index++;
        index2++;
    }
}

public void Remove(int index) {
    ShiftLeft(index+1,1);
}
/// <summary>
/// Removes count items starting at index. Example: Size 5 and Remove(1,2) move items 3 and 4 to
/// slots 1 and 2, leaving Size 3.
/// </summary>
public void Remove(int index, int count) {
    ShiftLeft(index+count,count);
}

/// <summary>
/// Nulls the used slots so the blocks are no longer referenced, and keeps the current capacity.
/// </summary>
internal void Clear() {
    for (int i=0;i<_size;i++) _buffer[i]=null;
    _size=0;
}

}
}
