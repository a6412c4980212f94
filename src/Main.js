/*
 * Client script of the samples site, included by MasterPage through WebResource.axd: the tabs of
 * the code viewer (CodeViewer renders them hidden and calls initSCVTab for each, then
 * setSCVLangID and setSCVFileID at start) and preCachePageBorders.
 */

// Tab i (row i of the viewer's files) as { fileID, langID }.
var scvTabs = [];
var scvLangID = 0;
// FileID shown, or null before the first file; kept when the language changes.
var scvFileID = null;
// Tab whose source is loading; an answer for another tab is dropped.
var scvIndex = -1;

function initSCVTab(i, fileID, langID) {
    scvTabs[i] = { fileID: fileID, langID: langID };
}

// Shows the tabs of langID (0 C#, 1 VB.NET), stores it in the SCVLangID cookie that the server
// reads on the next request and shows the same file in that language.
function setSCVLangID(langID) {
    scvLangID = langID;
    document.cookie = "SCVLangID=" + langID + "; path=/";
    for (var i = 0; i < scvTabs.length; i++) {
        document.getElementById("tab_" + i + "_td").style.display = scvTabs[i].langID == langID ? "" : "none";
    }
    for (var id = 0; id < 2; id++) {
        var selector = document.getElementById("scvLangSelector_" + id);
        if (selector) {
            selector.style.fontWeight = id == langID ? "bold" : "normal";
        }
    }
    if (scvFileID != null) {
        setSCVFileID(scvFileID);
    }
}

// Marks the tab of fileID in the current language (null: the file shown, else the language's
// first tab) and loads its coloured source into scvCodeDiv.
function setSCVFileID(fileID) {
    if (fileID == null) {
        fileID = scvFileID;
    }
    var index = -1;
    for (var i = 0; i < scvTabs.length; i++) {
        if (scvTabs[i].langID == scvLangID && (index == -1 || (scvTabs[i].fileID == fileID && scvTabs[index].fileID != fileID))) {
            index = i;
        }
    }
    if (index == -1) {
        return;
    }
    scvFileID = scvTabs[index].fileID;
    scvIndex = index;
    for (var j = 0; j < scvTabs.length; j++) {
        document.getElementById("tab_" + j + "_td").className = j == index ? "codeTab codeTab_Selected" : "codeTab";
    }
    var loading = document.getElementById("loadingSCVDiv");
    var code = document.getElementById("scvCodeDiv");
    loading.style.display = "";
    code.style.display = "none";
    codeViewerCallBack(String(index), function (html) {
        if (index != scvIndex) {
            return;
        }
        code.innerHTML = html;
        code.style.display = "";
        loading.style.display = "none";
    });
}

// Loads the page-border images into the browser cache before the page shows them.
function preCachePageBorders() {
    var urls = ["<%= WebResource("Samples.Precompiled.images.border_top.gif") %>",
        "<%= WebResource("Samples.Precompiled.images.border_bottom.gif") %>"];
    for (var i = 0; i < urls.length; i++) {
        new Image().src = urls[i];
    }
}
